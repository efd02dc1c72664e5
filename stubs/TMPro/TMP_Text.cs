// Stand-in for TextMeshPro (TMPro): text components, font assets and text enums; layout is a plain estimate.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0x0,
        Bold = 0x1,
        Italic = 0x2,
        Underline = 0x4,
        LowerCase = 0x8,
        UpperCase = 0x10,
        SmallCaps = 0x20,
        Strikethrough = 0x40,
        Superscript = 0x80,
        Subscript = 0x100,
        Highlight = 0x200
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5,
        Linked = 6
    }

    public enum TextureMappingOptions
    {
        Character = 0,
        Line = 1,
        Paragraph = 2,
        MatchAspect = 3
    }

    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color)
        {
            topLeft = color;
            topRight = color;
            bottomLeft = color;
            bottomRight = color;
        }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    /// <summary>
    /// Holds no glyph or metric data here, unlike TMP's font asset; it only gives the text a
    /// non-null font to return.
    /// </summary>
    public class TMP_FontAsset : ScriptableObject
    {
    }

    /// <summary>
    /// Only these two counts are filled here, by ForceMeshUpdate; TMP's text info also holds
    /// per-character, word and line data.
    /// </summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        // Average glyph advance and line height in em; there are no font metrics behind the placeholder fonts.
        private const float k_Advance = 0.5f;
        private const float k_LineHeight = 1.2f;

        private static TMP_FontAsset s_DefaultFont;

        // Stands for TMP Settings' default font asset: a blank placeholder, as missing fonts are.
        internal static TMP_FontAsset DefaultFont
        {
            get
            {
                if (s_DefaultFont == null)
                {
                    s_DefaultFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
                    s_DefaultFont.name = "LiberationSans SDF";
                }
                return s_DefaultFont;
            }
        }

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] protected bool m_overrideHtmlColors;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected float m_wordSpacing;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected float m_paragraphSpacing;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected TextureMappingOptions m_horizontalMapping = TextureMappingOptions.Character;
        [SerializeField] protected TextureMappingOptions m_verticalMapping = TextureMappingOptions.Character;
        [SerializeField] protected bool m_isRichText = true;

        private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value)
                {
                    return;
                }
                m_text = value ?? string.Empty;
                SetVerticesDirty();
            }
        }

        // As TMP does when it loads the font: an unset font falls back to the default font asset.
        public TMP_FontAsset font
        {
            get
            {
                if (m_fontAsset == null)
                {
                    m_fontAsset = DefaultFont;
                }
                return m_fontAsset;
            }
            set
            {
                m_fontAsset = value;
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// Font style, word and paragraph spacing, alignment, overflow mode and the two texture
        /// mappings are stored and mark the vertices dirty, but the size estimates below never read
        /// them, while TMP's layout depends on each of them.
        /// </summary>
        public FontStyles fontStyle { get => m_fontStyle; set { m_fontStyle = value; SetVerticesDirty(); } }
        public float fontSize { get => m_fontSize; set { m_fontSize = value; SetVerticesDirty(); } }
        /// <summary>
        /// Stored only: nothing here changes fontSize when this is on, whereas TMP fits the size
        /// between its minimum and maximum.
        /// </summary>
        public bool enableAutoSizing { get => m_enableAutoSizing; set { m_enableAutoSizing = value; SetVerticesDirty(); } }
        public VertexGradient colorGradient { get => m_fontColorGradient; set { m_fontColorGradient = value; SetVerticesDirty(); } }
        public bool overrideColorTags { get => m_overrideHtmlColors; set { m_overrideHtmlColors = value; SetVerticesDirty(); } }
        public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; SetVerticesDirty(); } }
        public float wordSpacing { get => m_wordSpacing; set { m_wordSpacing = value; SetVerticesDirty(); } }
        public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; SetVerticesDirty(); } }
        public float paragraphSpacing { get => m_paragraphSpacing; set { m_paragraphSpacing = value; SetVerticesDirty(); } }
        public TextAlignmentOptions alignment { get => m_textAlignment; set { m_textAlignment = value; SetVerticesDirty(); } }
        public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; SetVerticesDirty(); } }
        public TextOverflowModes overflowMode { get => m_overflowMode; set { m_overflowMode = value; SetVerticesDirty(); } }
        public TextureMappingOptions horizontalMapping { get => m_horizontalMapping; set { m_horizontalMapping = value; SetVerticesDirty(); } }
        public TextureMappingOptions verticalMapping { get => m_verticalMapping; set { m_verticalMapping = value; SetVerticesDirty(); } }
        public bool richText { get => m_isRichText; set { m_isRichText = value; SetVerticesDirty(); } }

        public TMP_TextInfo textInfo => m_textInfo;

        public float preferredWidth
        {
            get
            {
                var width = 0f;
                foreach (var line in ParsedText().Split('\n'))
                {
                    width = Math.Max(width, Advance(line.Length));
                }
                return width;
            }
        }

        public float preferredHeight
        {
            get
            {
                var lines = CountLines(ParsedText(), WrapWidth());
                return lines == 0 ? 0f : lines * m_fontSize * k_LineHeight + (lines - 1) * m_fontSize * m_lineSpacing / 100f;
            }
        }

        // Lays the text out again at once (plain: counts characters and lines, wrapping at the rect's width).
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // Both arguments are ignored, so the counts are taken even on an inactive object,
            // whereas TMP skips an inactive object unless ignoreActiveState is true.
            var parsed = ParsedText();
            m_textInfo.characterCount = parsed.Replace("\n", string.Empty).Length;
            m_textInfo.lineCount = CountLines(parsed, WrapWidth());
        }

        private string ParsedText()
        {
            var s = m_text ?? string.Empty;
            // Any span from a < to the next > is dropped, so "a < b > c" becomes "a  c"; TMP
            // strips only the tags it recognizes and shows other text in angle brackets as typed.
            return m_isRichText ? Regex.Replace(s, "<[^>]*>", string.Empty) : s;
        }

        // TMP's spacing values are in hundredths of an em.
        private float Advance(int chars)
        {
            return chars == 0 ? 0f : chars * m_fontSize * k_Advance + (chars - 1) * m_fontSize * m_characterSpacing / 100f;
        }

        private float WrapWidth()
        {
            var rt = rectTransform;
            return m_enableWordWrapping && rt != null ? rt.rect.width : 0f;
        }

        private int CountLines(string s, float width)
        {
            if (s.Length == 0)
            {
                return 0;
            }
            var lines = 0;
            foreach (var paragraph in s.Split('\n'))
            {
                lines++;
                if (width <= 0f)
                {
                    continue;
                }
                var chars = 0;
                foreach (var word in paragraph.Split(' '))
                {
                    var next = chars == 0 ? word.Length : chars + 1 + word.Length;
                    if (chars > 0 && Advance(next) > width)
                    {
                        lines++;
                        next = word.Length;
                    }
                    chars = next;
                }
            }
            return lines;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        // TMP builds its own mesh rather than filling a VertexHelper; here that is the plain layout.
        protected override void UpdateGeometry()
        {
            // No mesh is built, so nothing reaches the canvas renderer and the text is not drawn,
            // unlike TMP.
            ForceMeshUpdate();
        }
    }
}
