/*
 * Mirrors a RectTransformTracker's Position in three per-axis fields and one combined field, and
 * writes edits from any of them back to the tracker. Displayed values are rounded to three
 * decimals. Per-axis edits build on the tracker's current Position.Value rather than on the
 * displayed text. Every edit goes through ValueChecker.Check, with RestorePositionProperty as the
 * alternative path.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class RectPositionBehaviour : MonoBehaviour, IPropertyTrackerBinder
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
            rectTransformTracker.Position.Subscribe(value =>
            {
                // Rounding to 3 places turns 1.23456 into "1.235". The combined string joins the
                // three rounded values as "x, y, z".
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
            // Only the x argument of ToApply gets the parsed value. The y and z arguments are
            // null, and the current Position.Value is the base.
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetPositionFromInspector(
                    rectTransformTracker.Position.Value.ToApply(value, null, null));
            },
            rectTransformTracker.RestorePositionProperty);
        }

        public void YValueOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetPositionFromInspector(
                    rectTransformTracker.Position.Value.ToApply(null, value, null));
            },
            rectTransformTracker.RestorePositionProperty);
        }

        public void ZValueOnEndEdit(string text)
        {
            valueChecker.Check(text, value =>
            {
                rectTransformTracker.SetPositionFromInspector(
                    rectTransformTracker.Position.Value.ToApply(null, null, value));
            },
            rectTransformTracker.RestorePositionProperty);
        }

        public void GroupValueOnEndEdit(string text)
        {
            // This overload of Check hands three parsed numbers to the callback, which passes all
            // of them to ToApply.
            valueChecker.Check(text, (x, y, z) =>
            {
                rectTransformTracker.SetPositionFromInspector(
                    rectTransformTracker.Position.Value.ToApply(x, y, z));
            },
            rectTransformTracker.RestorePositionProperty);
        }
    }
}
