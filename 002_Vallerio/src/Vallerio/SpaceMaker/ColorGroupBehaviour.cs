/*
 * Connects an RGB color property of a Style3DTracker to inspector fields in both directions. Each
 * color the tracker emits is split into byte channels (0–255) and sent out three ways: as one
 * string per channel, as a combined "r, g, b" string and as a Color. The end-of-edit handlers pass
 * typed text through ValueChecker and write a whole color back to the tracker. A per-channel edit
 * reads the tracker's current color, replaces one channel and sends all three back, so the other
 * two channels keep their values. ToBind must run before any edit handler, because the handlers
 * use the tracker it stores.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class ColorGroupBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private UnityEvent<string> onUpdateX;
        [SerializeField] private UnityEvent<string> onUpdateY;
        [SerializeField] private UnityEvent<string> onUpdateZ;
        [SerializeField] private UnityEvent<string> onUpdateGroupValue;
        [SerializeField] private UnityEvent<Color> onUpdateColor;

        private Style3DTracker style3DTracker;
        private ValueChecker valueChecker = new();

        public void ToBind(PropertyTracker tracker)
        {
            // The tracker has to be a Style3DTracker. Any other type makes the as-cast yield null,
            // and the Subscribe call below then throws.
            style3DTracker = tracker as Style3DTracker;
            // AddTo(this) disposes the subscription when this component's GameObject is destroyed.
            style3DTracker.Color.Subscribe(value =>
            {
                // Casting to Color32 turns the 0–1 float channels into bytes. For example, a red
                // of 1.0 becomes 255 and 0 stays 0.
                var color = (Color32)value;

                onUpdateX.Invoke(color.r.ToString());
                onUpdateY.Invoke(color.g.ToString());
                onUpdateZ.Invoke(color.b.ToString());
                // Produces text such as "255, 0, 0". Unlike the per-channel events, this event and
                // the Color event may be left unassigned.
                onUpdateGroupValue?.Invoke(string.Join(", ", color.r, color.g, color.b));
                onUpdateColor?.Invoke(color);
            }).AddTo(this);
        }

        public void XValueOnEndEdit(string text)
        {
            // CheckByte receives three things: the typed text, a callback that gets the parsed
            // byte, and RestoreColorProperty as the alternative the checker can call instead.
            valueChecker.CheckByte(text, value =>
            {
                Color32 color = (Color32)style3DTracker.Color.Value;
                color.r = value;

                style3DTracker.SetColorFromInspector(color);
            },
            style3DTracker.RestoreColorProperty);
        }

        public void YValueOnEndEdit(string text)
        {
            valueChecker.CheckByte(text, value =>
            {
                Color32 color = (Color32)style3DTracker.Color.Value;
                color.g = value;

                style3DTracker.SetColorFromInspector(color);
            },
            style3DTracker.RestoreColorProperty);
        }

        public void ZValueOnEndEdit(string text)
        {
            valueChecker.CheckByte(text, value =>
            {
                Color32 color = (Color32)style3DTracker.Color.Value;
                color.b = value;

                style3DTracker.SetColorFromInspector(color);
            },
            style3DTracker.RestoreColorProperty);
        }

        public void GroupValueOnEndEdit(string value)
        {
            // The whole color string goes to CheckColor, and its parsed result is handed straight
            // to SetColorFromInspector.
            valueChecker.CheckColor(value,
                style3DTracker.SetColorFromInspector,
                style3DTracker.RestoreColorProperty);
        }
    }
}
