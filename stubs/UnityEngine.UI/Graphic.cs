// Stand-in for UnityEngine.UI (Unity UI package): Graphic and MaskableGraphic with the dirty/rebuild cycle that fills the mesh.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    // Dirty graphics are rebuilt once per frame, after LateUpdate (Unity does it before rendering).
    public class CanvasUpdateRegistry
    {
        private static readonly List<ICanvasElement> s_GraphicRebuildQueue = new List<ICanvasElement>();

        static CanvasUpdateRegistry()
        {
            Host.PostLateUpdate += PerformUpdate;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            if (!s_GraphicRebuildQueue.Contains(element))
                s_GraphicRebuildQueue.Add(element);
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            s_GraphicRebuildQueue.Remove(element);
        }

        /// <summary>
        /// Unlike Unity, only the PreRender and LatePreRender phases run and there is no layout
        /// queue, so LayoutComplete is never called. The queue is copied and cleared first, so an
        /// element dirtied during a rebuild waits for the next call, where Unity rejects that
        /// registration with an error.
        /// </summary>
        internal static void PerformUpdate()
        {
            var queue = s_GraphicRebuildQueue.ToArray();
            s_GraphicRebuildQueue.Clear();
            for (var update = CanvasUpdate.PreRender; update < CanvasUpdate.MaxUpdateValue; update++)
            {
                foreach (var element in queue)
                {
                    if (!element.IsDestroyed())
                        element.Rebuild(update);
                }
            }
            foreach (var element in queue)
            {
                if (!element.IsDestroyed())
                    element.GraphicUpdateComplete();
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    [DisallowMultipleComponent]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        protected static Material s_DefaultUI;
        protected static Texture2D s_WhiteTexture;
        private static VertexHelper s_VertexHelper = new VertexHelper();

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] private Vector4 m_RaycastPadding;

        private CanvasRenderer m_CanvasRenderer;
        [NonSerialized] private Mesh m_WorkerMesh;
        private bool m_VertsDirty;
        private bool m_MaterialDirty;

        protected Graphic()
        {
            if (s_WhiteTexture == null)
                s_WhiteTexture = Texture2D.whiteTexture;
        }

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                    s_DefaultUI = Canvas.GetDefaultCanvasMaterial();
                return s_DefaultUI;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public Vector4 raycastPadding
        {
            get { return m_RaycastPadding; }
            set { m_RaycastPadding = value; }
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();

        public Canvas canvas => GetComponentInParent<Canvas>();

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        /// <summary>
        /// Unity passes the material through each IMaterialModifier on the object; here it is the
        /// material as is.
        /// </summary>
        public virtual Material materialForRendering => material;

        public virtual Texture mainTexture => s_WhiteTexture;

        // Unity shares one static mesh; here each graphic has its own, so the mesh its
        // CanvasRenderer keeps stays its own.
        protected Mesh workerMesh
        {
            get
            {
                if (m_WorkerMesh == null)
                    m_WorkerMesh = new Mesh { name = "UI Mesh" };
                return m_WorkerMesh;
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>
        /// Empty here; Unity queues a layout rebuild and calls its dirty-layout callbacks.
        /// </summary>
        public virtual void SetLayoutDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive())
                return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
            m_OnDirtyVertsCallback?.Invoke();
        }

        [NonSerialized] private UnityEngine.Events.UnityAction m_OnDirtyVertsCallback;
        public void RegisterDirtyVerticesCallback(UnityEngine.Events.UnityAction action) => m_OnDirtyVertsCallback += action;
        public void UnregisterDirtyVerticesCallback(UnityEngine.Events.UnityAction action) => m_OnDirtyVertsCallback -= action;

        /// <summary>
        /// Unity also calls dirty-material callbacks here; this stub has none to register.
        /// </summary>
        public virtual void SetMaterialDirty()
        {
            if (!IsActive())
                return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (gameObject.activeInHierarchy)
            {
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            SetAllDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            if (m_CanvasRenderer != null)
                m_CanvasRenderer.Clear();
            base.OnDisable();
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (canvasRenderer == null || canvasRenderer.cull)
                return;
            if (update == CanvasUpdate.PreRender)
            {
                if (m_VertsDirty)
                {
                    UpdateGeometry();
                    m_VertsDirty = false;
                }
                if (m_MaterialDirty)
                {
                    UpdateMaterial();
                    m_MaterialDirty = false;
                }
            }
        }

        public virtual void LayoutComplete()
        {
        }

        public virtual void GraphicUpdateComplete()
        {
        }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive())
                return;
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(materialForRendering, 0);
            canvasRenderer.SetTexture(mainTexture);
        }

        // OnPopulateMesh into the shared VertexHelper, then every enabled IMeshModifier, then the mesh.
        protected virtual void UpdateGeometry()
        {
            var rt = rectTransform;
            if (rt != null && rt.rect.width >= 0 && rt.rect.height >= 0)
                OnPopulateMesh(s_VertexHelper);
            else
                s_VertexHelper.Clear();

            foreach (var component in GetComponents<Component>())
            {
                var behaviour = component as Behaviour;
                if (component is IMeshModifier modifier && (behaviour == null || behaviour.enabled))
                    modifier.ModifyMesh(s_VertexHelper);
            }

            s_VertexHelper.FillMesh(workerMesh);
            canvasRenderer.SetMesh(workerMesh);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector2(v.x, v.y), color32, new Vector2(0f, 0f));
            vh.AddVert(new Vector2(v.x, v.w), color32, new Vector2(0f, 1f));
            vh.AddVert(new Vector2(v.z, v.w), color32, new Vector2(1f, 1f));
            vh.AddVert(new Vector2(v.z, v.y), color32, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public Rect GetPixelAdjustedRect()
        {
            var c = canvas;
            if (c == null || c.renderMode == RenderMode.WorldSpace || c.scaleFactor == 0.0f || !c.pixelPerfect)
                return rectTransform.rect;
            return RectTransformUtility.PixelAdjustRect(rectTransform, c);
        }

        public virtual void SetNativeSize()
        {
        }

        /// <summary>
        /// Unlike Unity, which asks ICanvasRaycastFilter components and CanvasGroup.blocksRaycasts
        /// up the hierarchy, this only checks isActiveAndEnabled.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return isActiveAndEnabled;
        }

        // No tween here: the renderer colour is set at once.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha)
                targetColor.a = canvasRenderer.GetColor().a;
            canvasRenderer.SetColor(targetColor);
        }
    }

    /// <summary>
    /// No masking or clipping here: maskable and isMaskingGraphic are only stored, while in Unity
    /// masks and RectMask2D alter the rendered material and cull graphics.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool isMaskingGraphic { get; set; }

        public bool maskable
        {
            get { return m_Maskable; }
            set
            {
                if (value == m_Maskable)
                    return;
                m_Maskable = value;
                SetMaterialDirty();
            }
        }
    }
}
