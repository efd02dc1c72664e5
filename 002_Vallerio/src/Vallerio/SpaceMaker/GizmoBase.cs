/*
 * Shared base for the gizmo drag handles. It relays pointer and drag events from its
 * GizmoPointerEventBridge objects into virtual handlers, tracks hover and the pressed axis through
 * selectorSO, and passes pointer-up and begin-drag on to the UniversalStateBroker. A press runs
 * OnPointerDown, which marks selectorSO as processing and stores dragAxis for subclasses. Drag
 * events then flow through ProcessBeginDrag, ProcessDrag and ProcessEndDrag. After ProcessEndDrag,
 * OnPointerUp runs and clears the processing and hover state. The side-test helpers let subclasses
 * compare points against a PlaneInfo.
 */
using ContentStudio;
using VallerioUtils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public abstract class GizmoBase : InjectorBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Six slots by default. OnEnable and OnDisable dereference every slot, so each one must
        /// hold a bridge before the component is enabled.
        /// </summary>
        [SerializeField] private GizmoPointerEventBridge[] pointerEventBridges = new GizmoPointerEventBridge[6];

        [SerializeField] protected GizmoParts parts;

        [SerializeField] protected LayerMask gizmoLayer;

        /// <summary>
        /// Axis chosen on the last press. OnPointerDown sets it and subclasses read it during the
        /// drag.
        /// </summary>
        protected GizmoAxis dragAxis;

        /// <summary>
        /// The base class never assigns this. A subclass fills it on press, as PositionGizmo does,
        /// before the side tests below receive it.
        /// </summary>
        protected PlaneInfo planeInfo;

        [SerializeField] protected GizmoSelectorSO selectorSO;

        /// <summary>
        /// Looked up through UniversalStateBroker.Instance on every access rather than cached.
        /// </summary>
        protected UniversalStateBroker universalStateBroker => UniversalStateBroker.Instance(this.gameObject);

        public Camera GizmoCamera { get; set; }

        public GameObject Sphere { get; set; }

        protected Gizmo gizmo { get; private set; }


        /// <summary>
        /// Resolves the parent Gizmo, a scene Camera and the GameObject that carries
        /// SmoothTextureManager. PositionGizmo later uses Sphere's scale to bound how far a target
        /// may move from the camera. Axis materials are reset here and again in OnDestroy.
        /// </summary>
        public virtual void Awake()
        {
            gizmo = GetComponentInParent<Gizmo>();
            GizmoCamera = FindObjectOfType<Camera>().GetComponent<Camera>();
            Sphere = FindObjectOfType<VallerioXR.Extension.SmoothTextureManager>().gameObject;

            selectorSO.ResetAxisMaterials();
        }

        protected virtual void OnEnable()
        {
            // Each handler added here is removed one for one in OnDisable, so disabling and
            // re-enabling never stacks duplicate subscriptions.
            for (var i = 0; i < pointerEventBridges.Length; i++)
            {
                var pointerEventBridge = pointerEventBridges[i];
                
                pointerEventBridge.PointerEnter += OnPointerEnter;
                pointerEventBridge.PointerExit += OnPointerExit;
                pointerEventBridge.PointerDown += OnPointerDown;
                pointerEventBridge.PointerUp += OnPointerUp;
                pointerEventBridge.BeginDrag += OnBeginDrag;
                pointerEventBridge.Drag += OnDrag;
                pointerEventBridge.EndDrag += OnEndDrag;
            }
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDisable()
        {
            foreach (var pointerEventBridge in pointerEventBridges)
            {
                pointerEventBridge.PointerEnter -= OnPointerEnter;
                pointerEventBridge.PointerExit -= OnPointerExit;
                pointerEventBridge.PointerDown -= OnPointerDown;
                pointerEventBridge.PointerUp -= OnPointerUp;
                pointerEventBridge.BeginDrag -= OnBeginDrag;
                pointerEventBridge.Drag -= OnDrag;
                pointerEventBridge.EndDrag -= OnEndDrag;
            }
        }

        private void OnDestroy()
        {
            selectorSO.ResetAxisMaterials();
        }
        
        /// <summary>
        /// True when the target lies on the normal's side as seen from planeInfo.position. Example:
        /// a target straight along crossPlane's normal gives 0 degrees and true; one straight
        /// against it gives 180 and false.
        /// </summary>
        protected bool IsForwardToCrossPlaneNormal(ref Vector3 targetPosition, PlaneInfo planeInfo, out float angle)
        {
            angle = Vector3.Angle((targetPosition - planeInfo.position).normalized, planeInfo.crossPlane.normal);
            return angle < 90d;
        }

        /// <summary>
        /// Unlike the method above, the out value here is a dot product, not degrees. A target
        /// equal to planeInfo.position normalizes to zero, so it yields 0 and false.
        /// </summary>
        protected bool IsPositiveToAxis(ref Vector3 targetPosition, PlaneInfo planeInfo, out float angle)
        {
            angle = Vector3.Dot((targetPosition - planeInfo.position).normalized, planeInfo.axixDir);
            return angle > 0;
        }

        protected bool IsPositiveToHandle(ref Vector3 rayPosition, PlaneInfo planeInfo, Vector3 originPosition, out float angle)
        {
            angle = Vector3.Dot((rayPosition - originPosition).normalized, planeInfo.axixDir);
            return angle > 0;
        }

        protected bool IsAxisDir(ref Vector3 rayPoint, Vector3 originPosition, PlaneInfo planeInfo, out float angle)
        {
            angle = Vector3.Dot((rayPoint - originPosition).normalized, planeInfo.axixDir);
            return angle > 0;
        }

        /// <summary>
        /// Switches the environment's current gizmo type to Select and returns null instead of a
        /// gizmo.
        /// </summary>
        public static GizmoBase CreateOnCreateObject(InteractionEnv env)
        {
            env.CurrentGizmoType.Post(GizmoType.Select);
            return null;
        }

        /// <summary>
        /// Subclasses call this first, because their own setup reads the dragAxis stored here.
        /// </summary>
        public virtual void OnPointerDown(GameObject targetGO)
        {
            selectorSO.SetProcessingState(true, targetGO);
            dragAxis = selectorSO.GetAxisType(parts);
        }

        public virtual void OnPointerUp(GameObject targetGO)
        {
            Debug.Log("*** End Process on OnPointerUp");
            selectorSO.SetProcessingState(false, null);
            selectorSO.ProcessPointerNotHover();

            universalStateBroker.PassOnPointerUpEvent();
        }

        public virtual void OnPointerEnter(GameObject targetObj)
        {
            selectorSO.ProcessPointerHover(parts, targetObj);
        }

        /// <summary>
        /// While a press is being processed, ProcessPointerNotHover is skipped, so leaving the
        /// handle mid-drag keeps the hover state.
        /// </summary>
        public void OnPointerExit(GameObject targetObject = null)
        {
            if (selectorSO.IsProcessing)
            {
                return;
            }

            selectorSO.ProcessPointerNotHover();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            ProcessBeginDrag(eventData);

            universalStateBroker.PassOnBeginDragEvent(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            ProcessDrag(eventData);
        }

        /// <summary>
        /// After the subclass's end step, OnPointerUp runs with this gizmo's own GameObject, so
        /// processing and hover are cleared whenever a drag ends.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            ProcessEndDrag(eventData);
            OnPointerUp(this.gameObject);
        }

        public virtual void ProcessBeginDrag(PointerEventData eventData)
        {
            Debug.Log(">>> ProcessBeginDrag");
        }

        public virtual void ProcessDrag(PointerEventData eventData)
        {
            Debug.Log(">>> ProcessDrag");
        }

        public virtual void ProcessEndDrag(PointerEventData eventData)
        {
            Debug.Log(">>> ProcessEndDrag");
        }
    }
}
