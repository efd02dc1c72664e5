/*
 * Drives one gizmo per scene that follows a selected object and shows its position, rotation or
 * scale handles. A target change through OnUpdateTargetObject snaps the gizmo onto the target and
 * then follows its position each frame. A type change through SetGizmoType flows via currentType
 * to re-place the gizmo and switch handle visibility. With no target, every handle is hidden and
 * the gizmo is parked at hidePosition. Each frame its scale is recomputed from camera distance,
 * and ConfigPlane raycasts the mouse against helper planes to build the PlaneInfo a drag works on.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public class Gizmo : VallerioUtils.InSceneUniqueBehaviour
    {
        [SerializeField, DisplayWithoutEdit]
        private ReactiveProperty<GameObject> targetObject = new ReactiveProperty<GameObject>(null);
        [SerializeField]
        private Space space;
        [SerializeField]
        private GameObject anchorObject;

        [SerializeField, DisplayWithoutEdit]
        private ReactiveProperty<GizmoType> currentType = new ReactiveProperty<GizmoType>(GizmoType.Select);


        [SerializeField]
        private GameObject positionGizmo;
        [SerializeField]
        private GameObject rotationGizmo;
        [SerializeField]
        private GameObject scaleGizmo;
        [SerializeField]
        private GameObject xAxisBox;
        [SerializeField]
        private GameObject yAxisBox;
        [SerializeField]
        private GameObject zAxisBox;
        [SerializeField]
        private Camera gizmoCamera;
        [SerializeField]
        private float sizeRatio = 0.2f;
        [SerializeField]
        private LayerMask planeLayer;



        private Vector3 hidePosition = new Vector3(0,0,-100);
        /// <summary>
        /// Follow subscription for the current target; it is disposed and replaced for each new
        /// target.
        /// </summary>
        private IDisposable transformDisposable;

        /// <summary>
        /// Called when target object updated.
        /// </summary>
        public Action<GameObject> OnUpdateTargetObject;
        /// <summary>
        /// Called when gizmo type setup 
        /// </summary>
        public Action<GizmoType> OnSetGizmoType;


        #region Getter & Setter
        public new static Gizmo Instance(GameObject go)
        {
            return VallerioUtils.InSceneUniqueBehaviour.Instance<Gizmo>(go);
        }
        public Space Space
        {
            get { return space; }
        }
        public GameObject AnchorObject
        {
            get { return anchorObject; }
        }

        public Camera GizmoCamera
        {
            get { return gizmoCamera; }
        }
        public GameObject TargetObject
        {
            get { return targetObject.Value; }
        }

        /// <summary>
        /// Filled in Awake from a DebugDrawer on the same object, and debugDrawerEnabled captures
        /// its enabled flag only at that moment, so toggling the drawer later does not change
        /// ConfigPlane's drawing.
        /// </summary>
        [SerializeField]
        public DebugDrawer debugDrawer { get; private set; }
        public bool debugDrawerEnabled { get; private set; }
        #endregion


        public ReactiveProperty<GizmoType> CurrentType
        {
            get { return currentType; }
        }


        /// <summary>
        /// The target object is 2D or not
        /// </summary>
        bool isTarget2D;

        public bool IsTarget2D => isTarget2D;

        protected override void Awake()
        {
            transform.position = hidePosition;

            debugDrawer = GetComponent<DebugDrawer>();
            debugDrawerEnabled = debugDrawer.enabled;

            // Later overwritten by UpdateTransform and by MaintainGizmoSize once a target exists.
            transform.localScale *= sizeRatio;

            // ReactiveProperty emits its current value on subscribe, so the initial Select runs at
            // once and hides the gizmo because there is no target yet.
            currentType.Subscribe(type=> OnUpdateGizmoType(type))
                .AddTo(this);

            // 타겟 변경에 따른 gizmo 변경
            OnUpdateTargetObject = go =>
            {
                // Set before the null check so that observers also see a cleared selection.
                targetObject.Value = go;
                if(go == null)
                {
                    HideGizmo();
                    return;
                }

                // A RectTransform marks a UI target as 2D.
                isTarget2D = go.TryGetComponent<RectTransform>(out RectTransform targetRT);
                // Order matters: follow first, then snap position and rotation, then show the
                // handles for the current type.
                SubscribeToTargetPosition(go);
                UpdateTransform(currentType.Value);
                ShowGizmoOfType(currentType.Value);
            };

            OnSetGizmoType = type =>
            {
                SetGizmoType(type);
            };

        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        void SubscribeToTargetPosition(GameObject targetObj)
        {
            // Drops the previous target's follow so that only one target moves the gizmo.
            if (transformDisposable != null) transformDisposable.Dispose();
            transformDisposable = null;
            // Every GameObject has a Transform, so the second branch covers all non-UI targets.
            if (targetObj.TryGetComponent<RectTransform>(out RectTransform targetRT))
            {
                // On frames where hasChanged is set, only the position is copied; the target's
                // rotation is not followed.
                transformDisposable = this.UpdateAsObservable()
                    .Where(_ => targetRT.hasChanged)
                    .Subscribe(_ => transform.position = targetRT.position)
                    .AddTo(this);
            }
            else if (targetObj.TryGetComponent<Transform>(out Transform targetTf))
            {
                transformDisposable = this.UpdateAsObservable()
                    .Where(_ => targetTf.hasChanged)
                    .Subscribe(_ => transform.position = targetTf.position)
                    .AddTo(this);
            }
        }

        private void Update()
        {
            MaintainGizmoSize();
        }

        public void SetGizmoType(GizmoType type)
        {
            currentType.Value = type;
        }
        public void OnUpdateGizmoType(GizmoType type)
        {
            if (targetObject.Value == null)
            {
                HideGizmo();
                return;
            }

            UpdateTransform(type);
            ShowGizmoOfType(type);
        }

        /// <summary>
        /// Highlights the axis box for gizmoType and gizmoAxis, then raycasts the mouse through
        /// gizmoCamera against planeLayer. It returns null on a miss; otherwise it returns a
        /// PlaneInfo at anchorObject whose axis and planes come from GizmoUtil using currentType.
        /// </summary>
        public PlaneInfo ConfigPlane(GizmoType gizmoType,  GizmoAxis gizmoAxis, Camera rayCamera)
        {
            Transform anchorTf = anchorObject.transform;

            ActiveAxisBox(gizmoType, gizmoAxis);


            Ray ray = gizmoCamera.ScreenPointToRay(Input.mousePosition);
            bool isOnPlane = Physics.Raycast(ray, out RaycastHit hit, gizmoCamera.farClipPlane, planeLayer);
            // Feeds only the debug line: the end is the hit point, or the far-clip distance along
            // the ray.
            Vector3 end = isOnPlane ? hit.point : ray.origin + ray.direction * gizmoCamera.farClipPlane;
            Debug.DrawLine(ray.origin, end, Color.magenta, 3f);

            PlaneAxis hitPlaneAxis = PlaneAxis.NONE;


            if (!isOnPlane)
            {
                Debug.LogWarning(">>> ConfigPlane Raycast FAIL");
                return null;
            }
            else
            {
                // The hit collider's name decides which helper plane the interaction started on.
                hitPlaneAxis = HitPlane(ref hit);

                PlaneInfo planeInfo = new PlaneInfo
                {
                    planeAxis = hitPlaneAxis, // 다른 평면에서 출발할 수도 있으므로 중요
                    position = anchorTf.transform.position,
                    axixDir = GizmoUtil.GetAxisDir(currentType.Value, gizmoAxis, anchorTf),
                    plane = GizmoUtil.GetPlane(currentType.Value, gizmoAxis, hitPlaneAxis, anchorTf),
                    crossPlane = GizmoUtil.GetCrossPlane(currentType.Value, gizmoAxis, hitPlaneAxis, anchorTf),
                };
                Debug.Log($">>> planeInfo.planeAxis: {planeInfo.planeAxis}");
                Debug.Log($">>> planeInfo.axixDir: {planeInfo.axixDir}");
                Debug.Log($">>> planeInfo.plane: {planeInfo.plane}");
                Debug.Log($">>> planeInfo.crossPlane: {planeInfo.crossPlane}");

                // Draws the plane pair at the position handle for five seconds, passing the two
                // normals in swapped order for the red and blue draws.
                if (debugDrawerEnabled)
                {
                    debugDrawer.DrawPlane(this, new DebugDrawer.DrawPlaneEventArgs(
                        planeInfo.plane.normal,
                        planeInfo.crossPlane.normal,
                        positionGizmo.transform.position,
                        Color.red,
                        5f));
                    debugDrawer.DrawPlane(this, new DebugDrawer.DrawPlaneEventArgs(
                        planeInfo.crossPlane.normal,
                        planeInfo.plane.normal,
                        positionGizmo.transform.position,
                        Color.blue,
                        5f));
                }



                return planeInfo;
            }
        }

        /// <summary>
        /// Checks the upper-cased collider name for the prefixes XY, YZ and XZ, in that order; for
        /// example, a collider named "xz_plane" gives XZ. Any other name falls back to XZ with a
        /// warning.
        /// </summary>
        private PlaneAxis HitPlane(ref RaycastHit hit)
        {
            PlaneAxis hitPlaneAxis;
            string hitPlaneName = hit.collider.gameObject.name.ToUpper();
            Debug.Log(">>> HitPlane: " + hitPlaneName);
            if (hitPlaneName.StartsWith(PlaneAxis.XY.ToString()))
            {
                hitPlaneAxis = PlaneAxis.XY;
            }
            else if (hitPlaneName.StartsWith(PlaneAxis.YZ.ToString()))
            {
                hitPlaneAxis = PlaneAxis.YZ;
            }
            else if (hitPlaneName.StartsWith(PlaneAxis.XZ.ToString()))
            {
                hitPlaneAxis = PlaneAxis.XZ;
            }
            else
            {
                Debug.LogWarning(">>> No plane hit-- returning default plane");
                hitPlaneAxis = PlaneAxis.XZ;
            }

            return hitPlaneAxis;
        }

        /// <summary>
        /// Shows at most one axis box. For Position and Scale the box matches the axis. For
        /// Rotation the mapping is shifted: Y shows the x box, Z the y box, and X the z box. Every
        /// other case hides all three.
        /// </summary>
        private void ActiveAxisBox(GizmoType gizmoType, GizmoAxis gizmoAxis)
        {
            switch (gizmoType)
            {
                case GizmoType.Position:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        xAxisBox.SetActive(true);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(true);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(true);
                    }
                    else
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    break;
                case GizmoType.Scale:
                    if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        xAxisBox.SetActive(true);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(true);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(true);
                    }
                    else
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    break;
                case GizmoType.Rotation:
                    if (gizmoAxis == GizmoAxis.Y_AXIS)
                    {
                        xAxisBox.SetActive(true);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.Z_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(true);
                        zAxisBox.SetActive(false);
                    }
                    else if (gizmoAxis == GizmoAxis.X_AXIS)
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(true);
                    }
                    else
                    {
                        xAxisBox.SetActive(false);
                        yAxisBox.SetActive(false);
                        zAxisBox.SetActive(false);
                    }
                    break;
                default:
                    xAxisBox.SetActive(false);
                    yAxisBox.SetActive(false);
                    zAxisBox.SetActive(false);
                    break;
            }
        }


        /// <summary>
        /// Requires a non-null TargetObject. It resets scale to one until the next
        /// MaintainGizmoSize runs.
        /// </summary>
        public void UpdateTransform(GizmoType type)
        {
            transform.position = TargetObject.transform.position;
            transform.localScale = Vector3.one;

            // For example, a target turned 90° about Y turns the handles with it, except in World
            // space.
            Quaternion localRot = space == Space.World ? Quaternion.identity : TargetObject.transform.rotation;
            transform.rotation = localRot;
        }
        public void ShowGizmoOfType(GizmoType type)
        {
            switch (type)
            {
                // Select matches none of the three flags below, so it hides every handle while the
                // gizmo stays on the target.
                case GizmoType.Select:
                case GizmoType.Position:
                case GizmoType.Rotation:
                case GizmoType.Scale:
                    UpdateGizmoWithCollider(positionGizmo, type == GizmoType.Position);
                    UpdateGizmoWithCollider(rotationGizmo, type == GizmoType.Rotation);
                    UpdateGizmoWithCollider(scaleGizmo, type == GizmoType.Scale);
                    break;
                default:
                    HideGizmo();
                    break;
            }
        }

        public void HideGizmo()
        {
            UpdateGizmoWithCollider(positionGizmo, false);
            UpdateGizmoWithCollider(rotationGizmo, false);
            UpdateGizmoWithCollider(scaleGizmo, false);
            transform.position = hidePosition;

            // After this, OnUpdateGizmoType keeps hiding until OnUpdateTargetObject supplies a new
            // target.
            targetObject.Value = null;
        }


        private void UpdateGizmoWithCollider(GameObject gizmoObject, bool isEnable = true)
        {
            gizmoObject.SetActive(isEnable);
        }

        /// <summary>
        /// Measures from the centre of the gizmo camera's near plane to the target, so scale grows
        /// linearly: a ratio of 0.2 at 15 units gives 3. It is skipped while there is no target.
        /// </summary>
        private void MaintainGizmoSize()
        {
            if (!TargetObject)
            {
                return;
            }

            float distance = Vector3.Distance(
                gizmoCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, gizmoCamera.nearClipPlane)), 
                TargetObject.transform.position);

            transform.transform.localScale = Vector3.one * sizeRatio * distance;
        }

        /// <summary>
        /// Returns false in Select mode even when a target exists, because no handle set is active
        /// then.
        /// </summary>
        public bool IsAxisActive()
        {
            return positionGizmo.activeSelf || rotationGizmo.activeSelf || scaleGizmo.activeSelf;
        }


        /// <summary>
        /// Draws the same mouse ray as ConfigPlane in cyan for one second and changes no state.
        /// </summary>
        public void DebugPlaneRay()
        {
            Ray ray = gizmoCamera.ScreenPointToRay(Input.mousePosition);
            bool isOnPlane = Physics.Raycast(ray, out RaycastHit hit, gizmoCamera.farClipPlane, planeLayer);
            Vector3 end = isOnPlane ? hit.point : ray.origin + ray.direction * gizmoCamera.farClipPlane;
            Debug.DrawLine(ray.origin, end, Color.cyan, 1.0f);
        }
    }
}
