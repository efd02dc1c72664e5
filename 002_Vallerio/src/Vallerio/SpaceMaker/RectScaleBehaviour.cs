/*
 * Mirrors a RectTransformTracker's Scale in per-axis and combined fields, rounded to three
 * decimals, and writes edits back with SetScaleFromInspector. Single-axis edits start from the
 * tracker's current Scale.Value and change one argument of ToApply. Each edit goes through
 * ValueChecker.Check, with RestoreSizeProperty as the alternative path.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class RectScaleBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private UnityEvent<string> onUpdateX;
        [SerializeField] private UnityEvent<string> onUpdateY;
        [SerializeField] private UnityEvent<string> onUpdateZ;
        [SerializeField] private UnityEvent<string> onUpdateGroupValue;

        private RectTransformTracker rectTransformTracker;
        private ValueChecker valueChecker = new();

        public void ToBind(PropertyTracker tracker)
        {
            rectTransformTracker = tracker as RectTransformTracker;
            rectTransformTracker.Scale.Subscribe(value =>
            {
                // For example, a scale x of 0.33333334 shows as "0.333", and the combined field
                // then reads "0.333, y, z" with y and z rounded the same way.
                onUpdateX.Invoke(Math.Round(value.x, 3).ToString());
                onUpdateY.Invoke(Math.Round(value.y, 3).ToString());
                onUpdateZ.Invoke(Math.Round(value.z, 3).ToString());
                onUpdateGroupValue.Invoke(string.Join(", ",
                    Math.Round(value.x, 3),
                    Math.Round(value.y, 3),
                    Math.Round(value.z, 3)).ToString());
            }).AddTo(this);
        }

        public void XValueOnEndEdit(string text)
        {
            // The parsed x goes to ToApply with y and z as null, based on Scale.Value.
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetScaleFromInspector(
                    rectTransformTracker.Scale.Value.ToApply(value, null, null));
            },
            rectTransformTracker.RestoreSizeProperty);
        }

        public void YValueOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetScaleFromInspector(
                    rectTransformTracker.Scale.Value.ToApply(null, value, null));
            },
            rectTransformTracker.RestoreSizeProperty);
        }

        public void ZValueOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetScaleFromInspector(
                    rectTransformTracker.Scale.Value.ToApply(null, null, value));
            },
            rectTransformTracker.RestoreSizeProperty);
        }

        public void GroupValueOnEndEdit(string text)
        {
            // Applies all three parsed components from a combined entry to ToApply.
            valueChecker.Check(text, (x, y, z) =>
            {
                rectTransformTracker.SetScaleFromInspector(
                    rectTransformTracker.Scale.Value.ToApply(x, y, z));
            },
            rectTransformTracker.RestoreSizeProperty);
        }
    }
}
