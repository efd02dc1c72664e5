/*
 * Shows a RectTransformTracker's Width as a whole number and writes typed widths back through
 * ValueChecker.Check, with RestoreWidth as the alternative path.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class RectWdithBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private UnityEvent<string> onUpdateWidth;

        private RectTransformTracker rectTransformTracker;
        private ValueChecker valueChecker = new();

        public void ToBind(PropertyTracker tracker)
        {
            rectTransformTracker = tracker as RectTransformTracker;
            rectTransformTracker.Width.Subscribe(value =>
            {
                // Only the display is rounded, so a width of 0.5 shows as "0" while the tracker's
                // value is unchanged.
                onUpdateWidth.Invoke(Math.Round(value).ToString());
            }).AddTo(this);
        }

        public void WidthOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetWidthFromInspector(value);
            },
            rectTransformTracker.RestoreWidth);
        }

    }
}
