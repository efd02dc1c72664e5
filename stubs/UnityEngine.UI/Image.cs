// Stand-in for UnityEngine.UI (Unity UI package): Image, RawImage and Text graphics.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1.0f;
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get { return activeSprite; }
            set
            {
                if (m_OverrideSprite == value)
                    return;
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        private Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : sprite;

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; SetVerticesDirty(); }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; SetVerticesDirty(); }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set { m_FillMethod = value; SetVerticesDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }

        public override Texture mainTexture
        {
            get
            {
                if (activeSprite != null)
                    return activeSprite.texture;
                if (material != null && material.mainTexture != null)
                    return material.mainTexture;
                return s_WhiteTexture;
            }
        }

        public override void SetNativeSize()
        {
            var s = activeSprite;
            if (s == null)
                return;
            // Unlike Unity, which divides by the canvas's referencePixelsPerUnit and rounds the
            // size, this uses a fixed 100 and no rounding. For example, a 64-pixel-wide sprite at
            // 200 pixels per unit gives ppu 2 and a width of 32.
            float ppu = s.pixelsPerUnit / 100f;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
            SetAllDirty();
        }

        // A quad over the rect with the sprite's UVs; Filled Horizontal/Vertical crop it by fillAmount from the left/bottom.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            var s = activeSprite;
            if (s == null)
            {
                base.OnPopulateMesh(vh);
                return;
            }
            vh.Clear();
            var r = GetPixelAdjustedRect();
            // Aspect is kept for every type here, where Unity keeps it only for Simple and Filled.
            // With spriteRatio 2 and a 100 by 100 rect, the height becomes 50, and at pivot y 0.5
            // the quad moves up 25.
            if (preserveAspect && s.rect.height > 0 && r.height > 0)
            {
                float spriteRatio = s.rect.width / s.rect.height;
                float rectRatio = r.width / r.height;
                var pivot = rectTransform.pivot;
                if (spriteRatio > rectRatio)
                {
                    float oldHeight = r.height;
                    r.height = r.width / spriteRatio;
                    r.y += (oldHeight - r.height) * pivot.y;
                }
                else
                {
                    float oldWidth = r.width;
                    r.width = r.height * spriteRatio;
                    r.x += (oldWidth - r.width) * pivot.x;
                }
            }

            var tex = s.texture;
            var uv = tex == null || tex.width == 0 || tex.height == 0
                ? new Vector4(0f, 0f, 1f, 1f)
                : new Vector4(s.rect.x / tex.width, s.rect.y / tex.height, s.rect.xMax / tex.width, s.rect.yMax / tex.height);
            var v = new Vector4(r.x, r.y, r.xMax, r.yMax);
            // Sliced, Tiled and the three radial fill methods fall through to the plain quad,
            // unlike Unity, which draws borders, tiles and wedges. Fill origin is not modelled, so
            // fills always grow from the left or the bottom.
            if (type == Type.Filled && fillMethod == FillMethod.Horizontal)
            {
                v.z = v.x + (v.z - v.x) * fillAmount;
                uv.z = uv.x + (uv.z - uv.x) * fillAmount;
            }
            else if (type == Type.Filled && fillMethod == FillMethod.Vertical)
            {
                v.w = v.y + (v.w - v.y) * fillAmount;
                uv.w = uv.y + (uv.w - uv.y) * fillAmount;
            }

            Color32 color32 = color;
            vh.AddVert(new Vector2(v.x, v.y), color32, new Vector2(uv.x, uv.y));
            vh.AddVert(new Vector2(v.x, v.w), color32, new Vector2(uv.x, uv.w));
            vh.AddVert(new Vector2(v.z, v.w), color32, new Vector2(uv.z, uv.w));
            vh.AddVert(new Vector2(v.z, v.y), color32, new Vector2(uv.z, uv.y));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value)
                    return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set
            {
                if (m_UVRect == value)
                    return;
                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null)
                    return m_Texture;
                if (material != null && material.mainTexture != null)
                    return material.mainTexture;
                return s_WhiteTexture;
            }
        }

        public override void SetNativeSize()
        {
            var tex = mainTexture;
            if (tex == null)
                return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(Mathf.RoundToInt(tex.width * uvRect.width), Mathf.RoundToInt(tex.height * uvRect.height));
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelAdjustedRect();
            var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            var uv = m_UVRect;
            Color32 color32 = color;
            vh.AddVert(new Vector2(v.x, v.y), color32, new Vector2(uv.xMin, uv.yMin));
            vh.AddVert(new Vector2(v.x, v.w), color32, new Vector2(uv.xMin, uv.yMax));
            vh.AddVert(new Vector2(v.z, v.w), color32, new Vector2(uv.xMax, uv.yMax));
            vh.AddVert(new Vector2(v.z, v.y), color32, new Vector2(uv.xMax, uv.yMin));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    // Text keeps its settings; no glyphs are laid out, so it draws no mesh.
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_RichText = true;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                    return;
                m_Text = value ?? string.Empty;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; SetVerticesDirty(); }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; SetVerticesDirty(); }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
