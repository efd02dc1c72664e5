/*
 * Shows a RectTransformTracker's Width and Height as whole numbers in two fields and writes typed
 * values back one dimension at a time. Each dimension has its own subscription, so a change to one
 * updates only its own field. Edits go through ValueChecker.Check, with RestoreWidth or
 * RestoreHeight as the alternative path.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class RectSizeBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private UnityEvent<string> onUpdateWidth;
        [SerializeField] private UnityEvent<string> onUpdateHeight;

        private RectTransformTracker rectTransformTracker;
        private ValueChecker valueChecker = new();

        public void ToBind(PropertyTracker tracker)
        {
            rectTransformTracker = tracker as RectTransformTracker;
            rectTransformTracker.Width.Subscribe(value =>
            {
                // Halves round to the even neighbour, so 99.5 shows as "100" and 100.5 also shows
                // as "100".
                onUpdateWidth.Invoke(Math.Round(value).ToString());
            }).AddTo(this);
            rectTransformTracker.Height.Subscribe(value =>
            {
                onUpdateHeight.Invoke(Math.Round(value).ToString());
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
