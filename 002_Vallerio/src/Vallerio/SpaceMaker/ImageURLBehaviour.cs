/*
 * Shows an ImageURLTracker's URL in a text field and starts the tracker's edit when the button is
 * clicked. The click listener added in Start relies on the tracker set by ToBind, and typed text
 * isn't fed back to the tracker.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker
{
    public class ImageURLBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private Button fileBrowserButton;
        [SerializeField] private TMP_InputField inputField;

        private ImageURLTracker imageURLTracker;

        private void Start()
        {
            fileBrowserButton.onClick.AddListener(() =>
            {
                imageURLTracker.StartEdit();
            });
        }

        public void ToBind(PropertyTracker tracker)
        {
            imageURLTracker = tracker as ImageURLTracker;
            imageURLTracker.URL.Subscribe(value =>
            {
                inputField.text = value;
            }).AddTo(this);
        }
    }
}
