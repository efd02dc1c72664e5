/*
 * Binds a text input field and a TextTracker's TextContent in both directions. Every keystroke is
 * sent through SetTextContentFromUI, and content from the tracker is written into the field.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Vallerio.SpaceMaker
{
    public class TextContentBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private TMP_InputField inputField;

        private TextTracker textTracker;

        void Start()
        {
            // This fires on each change, not only when editing ends, and it needs ToBind to have
            // stored the tracker first.
            inputField.onValueChanged.AddListener(OnContentChanged);
        }

        void OnContentChanged(string uiText)
        {
            textTracker.SetTextContentFromUI(uiText);
        }

        public void ToBind(PropertyTracker tracker)
        {
            textTracker = tracker as TextTracker;

            // DistinctUntilChanged drops a content value equal to the previous one, so repeated
            // emissions don't reassign the field's text.
            textTracker.TextContent.DistinctUntilChanged().Subscribe(content =>
            {
                inputField.text = content;
            }).AddTo(this);
        }
    }
}
