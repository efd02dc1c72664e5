// Stand-in for TextMeshPro (TMPro): the dropdown; it keeps its options and value, shows the chosen option's text, raises onValueChanged and, shown, builds its option list.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text) => m_Text = text;

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] private GameObject m_Dropdown;
        [NonSerialized] private GameObject m_Blocker;

        public TMP_Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool IsExpanded => m_Dropdown != null;

        public int value
        {
            get => m_Value;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        // Clamped to the options, as Unity does; the callback only fires on a change.
        private void SetValue(int input, bool sendCallback)
        {
            if (Application.isPlaying && (input == m_Value || options.Count == 0))
                return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        // Options filled before it starts show in its caption.
        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // A value past the last option shows an empty caption here, whereas TMP clamps the
            // value and shows the last option's text.
            if (m_CaptionText != null)
                m_CaptionText.text = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value].text ?? "" : "";
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var text in options)
                this.options.Add(new OptionData(text));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // The option list under the dropdown, "Dropdown List", an item per option, "Item <i>: <text>" with its label: a
        // toggle, on for the chosen option, whose click picks that option and closes the list; a "Blocker" under the root
        // closes it too.
        public void Show()
        {
            // Unlike TMP, no template is needed: TMP copies its Template child and, without one,
            // logs an error and shows nothing.
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
                return;
            m_Blocker = new GameObject("Blocker", typeof(RectTransform));
            m_Blocker.transform.SetParent(transform.root, false);
            m_Blocker.AddComponent<Button>().onClick.AddListener(Hide);
            m_Dropdown = new GameObject("Dropdown List", typeof(RectTransform));
            m_Dropdown.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + options[i].text, typeof(RectTransform));
                item.transform.SetParent(m_Dropdown.transform, false);
                var label = new GameObject("Item Label", typeof(RectTransform));
                label.transform.SetParent(item.transform, false);
                label.AddComponent<TextMeshProUGUI>().text = options[i].text;
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                var index = i;
                toggle.onValueChanged.AddListener(_ =>
                {
                    value = index;
                    Hide();
                });
            }
        }

        public void Hide()
        {
            // The list goes at once and IsExpanded turns false straight away, whereas TMP fades
            // the list out over 0.15 s before destroying it and selects the dropdown again.
            Destroy(m_Dropdown);
            Destroy(m_Blocker);
            m_Dropdown = m_Blocker = null;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }
}
