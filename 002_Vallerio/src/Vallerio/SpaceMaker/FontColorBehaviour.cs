/*
 * Keeps a text color swatch in step with a TextTracker and accepts color changes either typed as
 * hex or picked from a color picker. Each TextColor emission is forwarded through onUpdateColor,
 * and both input paths end in SetColorFromInspector on the bound tracker.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class FontColorBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private UnityEvent<Color> onUpdateColor;

        private TextTracker textTracker;
        private ValueChecker valueChecker = new();

        public void ToBind(PropertyTracker tracker)
        {
            textTracker = tracker as TextTracker;
            textTracker.TextColor.Subscribe(value =>
            {
                onUpdateColor?.Invoke(value);
            }).AddTo(this);
        }

        public void ColorValueOnEndEdit(string value)
        {
            // Typed text goes through CheckHexColor, with RestoreColorProperty as the checker's
            // alternative path.
            valueChecker.CheckHexColor(value,
                textTracker.SetColorFromInspector,
                textTracker.RestoreColorProperty);
        }

        public void OnChangeColorWithColorPicker(Color color)
        {
            // Colors from the picker skip validation and go to the tracker directly.
            textTracker.SetColorFromInspector(color);
        }
    }
}
