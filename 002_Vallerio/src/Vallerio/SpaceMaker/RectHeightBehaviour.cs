/*
 * Shows a RectTransformTracker's Height as a whole number and writes typed heights back through
 * ValueChecker.Check, with RestoreHeight as its alternative path.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class RectHeightBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private UnityEvent<string> onUpdateHeight;

        private RectTransformTracker rectTransformTracker;
        private ValueChecker valueChecker = new();

        public void ToBind(PropertyTracker tracker)
        {
            rectTransformTracker = tracker as RectTransformTracker;
            rectTransformTracker.Height.Subscribe(value =>
            {
                // Math.Round rounds halves to the even neighbour, so 12.5 shows as "12" and 13.5
                // as "14". Only the displayed text is rounded; the tracker's Height is left as it
                // is.
                onUpdateHeight.Invoke(Math.Round(value).ToString());
            }).AddTo(this);
        }

        public void HeightOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetHeightFromInspector(value);
            },
            rectTransformTracker.RestoreHeight);
        }
    }
}
