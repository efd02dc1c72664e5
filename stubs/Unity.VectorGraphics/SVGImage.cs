// Stand-in for Unity Vector Graphics (Unity.VectorGraphics): the UI image that draws a sprite, as one quad.
using UnityEngine;
using UnityEngine.UI;

namespace Unity.VectorGraphics
{
    /// <summary>
    /// mainTexture is not overridden, so Graphic's default white texture is bound and the sprite's
    /// texture is never sampled, unlike Vector Graphics' SVGImage, which renders with the sprite's
    /// texture.
    /// </summary>
    public class SVGImage : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private bool m_PreserveAspect;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public bool preserveAspect
        {
            get => m_PreserveAspect;
            set
            {
                if (m_PreserveAspect == value)
                {
                    return;
                }
                m_PreserveAspect = value;
                SetVerticesDirty();
            }
        }

        // The sprite's vector geometry is not kept: it is drawn as one quad over the rect,
        // shrunk to the sprite's aspect when asked.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            if (m_Sprite == null)
            {
                base.OnPopulateMesh(vh);
                return;
            }
            vh.Clear();
            var r = GetPixelAdjustedRect();
            var texture = m_Sprite.texture;
            if (m_PreserveAspect && texture != null && texture.width > 0 && texture.height > 0)
            {
                var aspect = (float)texture.width / texture.height;
                if (r.width / r.height > aspect)
                {
                    var w = r.height * aspect;
                    r.x += (r.width - w) * rectTransform.pivot.x;
                    r.width = w;
                }
                else
                {
                    var h = r.width / aspect;
                    r.y += (r.height - h) * rectTransform.pivot.y;
                    r.height = h;
                }
            }
            AddVert(vh, new Vector2(r.xMin, r.yMin), new Vector2(0f, 0f));
            AddVert(vh, new Vector2(r.xMin, r.yMax), new Vector2(0f, 1f));
            AddVert(vh, new Vector2(r.xMax, r.yMax), new Vector2(1f, 1f));
            AddVert(vh, new Vector2(r.xMax, r.yMin), new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        private void AddVert(VertexHelper vh, Vector2 position, Vector2 uv)
        {
            var vertex = new UIVertex() { color = color };
            vertex.position = position;
            vertex.uv0 = uv;
            vh.AddVert(vertex);
        }
    }
}
