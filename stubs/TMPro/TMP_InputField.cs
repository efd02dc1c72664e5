// Stand-in for TextMeshPro (TMPro): the input field and its caret; the field keeps its text, focus and events.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_SelectionCaret : MaskableGraphic
    {
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected RectTransform m_TextViewport;
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_GlobalFontAsset;
        [SerializeField] protected float m_GlobalPointSize = 14f;
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] protected ContentType m_ContentType = ContentType.Standard;
        [SerializeField] protected LineType m_LineType = LineType.SingleLine;
        [SerializeField] protected int m_LineLimit;
        [SerializeField] protected float m_CaretBlinkRate = 0.85f;
        [SerializeField] protected int m_CaretWidth = 1;
        [SerializeField] protected bool m_CustomCaretColor;
        [SerializeField] protected Color m_SelectionColor = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        [SerializeField] protected bool m_OnFocusSelectAll = true;
        [SerializeField] protected bool m_ResetOnDeActivation = true;
        [SerializeField] protected bool m_RestoreOriginalTextOnEscape = true;
        [SerializeField] protected bool m_HideSoftKeyboard;
        [SerializeField] protected bool m_HideMobileInput;
        [SerializeField] protected bool m_ReadOnly;
        [SerializeField] protected bool m_RichText = true;
        [SerializeField] protected bool m_isRichTextEditingAllowed;
        [SerializeField] protected OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected SubmitEvent m_OnEndEdit = new SubmitEvent();
        /// <summary>
        /// Nothing in this stub invokes onSubmit because it reads no keyboard input, whereas TMP
        /// fires it when Enter is pressed in a single-line field.
        /// </summary>
        [SerializeField] protected SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] protected SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] protected SelectionEvent m_OnDeselect = new SelectionEvent();

        private bool m_AllowInput;
        private int m_CaretPosition;
        private TMP_SelectionCaret m_Caret;

        public RectTransform textViewport { get => m_TextViewport; set => m_TextViewport = value; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        // Unset, the field reports the default font asset, as a field made from TMP's menu would carry it.
        public TMP_FontAsset fontAsset
        {
            get
            {
                if (m_GlobalFontAsset == null)
                {
                    m_GlobalFontAsset = TMP_Text.DefaultFont;
                }
                return m_GlobalFontAsset;
            }
            set
            {
                m_GlobalFontAsset = value;
                if (m_TextComponent != null)
                {
                    m_TextComponent.font = value;
                }
                if (m_Placeholder is TMP_Text placeholderText)
                {
                    placeholderText.font = value;
                }
            }
        }

        public float pointSize
        {
            get => m_GlobalPointSize;
            set
            {
                m_GlobalPointSize = Math.Max(0f, value);
                if (m_TextComponent != null)
                {
                    m_TextComponent.fontSize = m_GlobalPointSize;
                }
                if (m_Placeholder is TMP_Text placeholderText)
                {
                    placeholderText.fontSize = m_GlobalPointSize;
                }
            }
        }

        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }

        /// <summary>
        /// Setting the content type here only stores it and redraws the label, whereas TMP also
        /// sets the matching line type, keyboard type and character validation.
        /// </summary>
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; UpdateLabel(); } }
        public LineType lineType { get => m_LineType; set => m_LineType = value; }
        public int lineLimit { get => m_LineLimit; set => m_LineLimit = value; }
        public float caretBlinkRate { get => m_CaretBlinkRate; set => m_CaretBlinkRate = value; }
        public int caretWidth { get => m_CaretWidth; set => m_CaretWidth = value; }
        public bool customCaretColor { get => m_CustomCaretColor; set => m_CustomCaretColor = value; }
        public Color selectionColor { get => m_SelectionColor; set => m_SelectionColor = value; }
        public bool onFocusSelectAll { get => m_OnFocusSelectAll; set => m_OnFocusSelectAll = value; }
        public bool resetOnDeActivation { get => m_ResetOnDeActivation; set => m_ResetOnDeActivation = value; }
        public bool restoreOriginalTextOnEscape { get => m_RestoreOriginalTextOnEscape; set => m_RestoreOriginalTextOnEscape = value; }
        public bool shouldHideSoftKeyboard { get => m_HideSoftKeyboard; set => m_HideSoftKeyboard = value; }
        public bool shouldHideMobileInput { get => m_HideMobileInput; set => m_HideMobileInput = value; }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool richText { get => m_RichText; set { m_RichText = value; if (m_TextComponent != null) m_TextComponent.richText = value; } }
        public bool isRichTextEditingAllowed { get => m_isRichTextEditingAllowed; set => m_isRichTextEditingAllowed = value; }

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }

        public bool isFocused => m_AllowInput;

        public int caretPosition
        {
            get => m_CaretPosition;
            set => m_CaretPosition = Math.Max(0, Math.Min(value, m_Text.Length));
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string value, bool sendCallback)
        {
            // Only null characters are stripped and the limit applied here, whereas TMP also drops
            // characters that the content type's validation rejects, such as letters in an
            // IntegerNumber field.
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            if (m_Text == value)
            {
                return;
            }
            m_Text = value;
            m_CaretPosition = Math.Min(m_CaretPosition, m_Text.Length);
            UpdateLabel();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // Shows the text (masked for passwords) in the text component, and the placeholder when it is empty.
        private void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                var masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (m_AllowInput || !IsActive() || !IsInteractable())
            {
                return;
            }
            // Focus takes effect at once here, with the caret at the end, whereas TMP defers
            // activation to its next LateUpdate, so isFocused turns true a frame later, and with
            // onFocusSelectAll it selects all the text.
            m_AllowInput = true;
            m_CaretPosition = m_Text.Length;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput)
            {
                return;
            }
            // restoreOriginalTextOnEscape has no effect here and the current text is kept, whereas
            // TMP puts back the text from before editing when editing was cancelled with Escape.
            m_AllowInput = false;
            if (m_ResetOnDeActivation)
            {
                m_CaretPosition = 0;
            }
            UpdateLabel();
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        // As TMP does, the field makes a run-time caret object beside its text component.
        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Caret == null && m_TextComponent != null)
            {
                var go = new GameObject("Caret", typeof(RectTransform));
                go.transform.SetParent(m_TextComponent.transform.parent, false);
                go.transform.SetAsFirstSibling();
                m_Caret = go.AddComponent<TMP_SelectionCaret>();
            }
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
