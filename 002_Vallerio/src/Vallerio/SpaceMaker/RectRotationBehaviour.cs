/*
 * Mirrors a RectTransformTracker's Rotation as x, y and z fields plus a combined "x, y, z" field,
 * all rounded to three decimals, and writes edits back with SetRotationFromInspector. Per-axis
 * edits build on the tracker's current Rotation.Value instead of the displayed text. Every edit
 * passes through ValueChecker.Check, with RestoreOrientationProperty as the alternative path.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class RectRotationBehaviour : MonoBehaviour, IPropertyTrackerBinder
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
            rectTransformTracker.Rotation.Subscribe(value =>
            {
                // Rounding affects only the display: 89.99996 shows as "90", while Rotation.Value
                // is left as it is.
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
            // ToApply receives the parsed value for x and null for y and z, starting from
            // Rotation.Value.
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetRotationFromInspector(
                    rectTransformTracker.Rotation.Value.ToApply(value, null, null));
            },
            rectTransformTracker.RestoreOrientationProperty);
        }

        public void YValueOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetRotationFromInspector(
                    rectTransformTracker.Rotation.Value.ToApply(null, value, null));
            },
            rectTransformTracker.RestoreOrientationProperty);
        }

        public void ZValueOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetRotationFromInspector(
                    rectTransformTracker.Rotation.Value.ToApply(null, null, value));
            },
            rectTransformTracker.RestoreOrientationProperty);
        }

        public void GroupValueOnEndEdit(string text)
        {
            // The three-value Check overload supplies all three axes at once from the combined
            // field.
            valueChecker.Check(text, (x, y, z) =>
            {
                rectTransformTracker.SetRotationFromInspector(
                    rectTransformTracker.Rotation.Value.ToApply(x, y, z));
            },
            rectTransformTracker.RestoreOrientationProperty);
        }
    }
}
