// Stand-in for Unity's UI canvas: Canvas, CanvasRenderer (keeps the mesh it is given), CanvasScaler and GraphicRaycaster.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static Material s_DefaultMaterial;

        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// Unlike Unity, sortingLayerID and sortingLayerName are independent here: setting one does
        /// not update the other, and the raycaster reports only the ID.
        /// </summary>
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }

        public static Material GetDefaultCanvasMaterial()
        {
            if (s_DefaultMaterial == null)
                s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
            return s_DefaultMaterial;
        }

        // Rebuilds the dirty graphics now, as Unity does before rendering.
        public static void ForceUpdateCanvases()
        {
            CanvasUpdateRegistry.PerformUpdate();
        }
    }

    public sealed class CanvasRenderer : Component
    {
        [NonSerialized] private Mesh m_Mesh;
        private Color m_Color = Color.white;
        private Material[] m_Materials = new Material[1];

        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }

        public int materialCount
        {
            get { return m_Materials.Length; }
            set { Array.Resize(ref m_Materials, Math.Max(0, value)); }
        }

        public void SetMesh(Mesh mesh)
        {
            m_Mesh = mesh;
        }

        public Mesh GetMesh()
        {
            return m_Mesh;
        }

        public void Clear()
        {
            m_Mesh = null;
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetAlpha(float alpha)
        {
            m_Color.a = alpha;
        }

        public float GetAlpha()
        {
            return m_Color.a;
        }

        public void SetMaterial(Material material, int index)
        {
            m_Materials[index] = material;
        }

        public Material GetMaterial(int index = 0)
        {
            return m_Materials[index];
        }

        // Rendering is not stood in for: the texture is not kept.
        public void SetTexture(Texture texture)
        {
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Settings only: unlike Unity, this scaler never writes Canvas.scaleFactor or
    /// referencePixelsPerUnit, so changing the screen size or the reference resolution has no
    /// effect.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight { get; set; }
        public float dynamicPixelsPerUnit { get; set; } = 1f;
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects
        {
            None = 0,
            TwoD = 1,
            ThreeD = 2,
            All = 3
        }

        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; } = BlockingObjects.None;
        public LayerMask blockingMask { get; set; } = -1;

        private Canvas canvas => GetComponent<Canvas>();

        public override int sortOrderPriority => canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                    return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        // Hits the raycast-target graphics under the canvas whose rect, less raycastPadding,
        // holds the point; later graphics in the hierarchy are drawn on top (higher depth).
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Unlike Unity, blockingObjects, blockingMask and ignoreReversedGraphics are never
            // consulted, and graphics of nested canvases are included. Hits are appended in
            // hierarchy order rather than sorted topmost first, so here the topmost hit comes
            // last.
            var c = canvas;
            var cam = eventCamera;
            var graphics = GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.IsActive() || g.canvasRenderer.cull)
                    continue;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(g.rectTransform, eventData.position, cam, out var local))
                    continue;
                var r = g.rectTransform.rect;
                var p = g.raycastPadding;
                if (local.x < r.xMin + p.x || local.y < r.yMin + p.y || local.x > r.xMax - p.z || local.y > r.yMax - p.w)
                    continue;
                if (!g.Raycast(eventData.position, cam))
                    continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    index = resultAppendList.Count,
                    depth = i,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.sortingOrder,
                    screenPosition = eventData.position,
                    worldPosition = g.rectTransform.TransformPoint(local)
                });
            }
        }
    }
}
