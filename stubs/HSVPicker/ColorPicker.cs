// Stand-in for HSVPicker (HSVPicker): the colour picker's current colour, its change event and its preset swatches (the picker's sliders and boxes are not drawn).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace HSVPicker
{
    [Serializable]
    public class ColorChangedEvent : UnityEvent<Color>
    {
    }

    public class ColorPicker : MonoBehaviour
    {
        Color color = Color.black;

        public ColorChangedEvent onValueChanged = new ColorChangedEvent();

        // The preset colours the picker offers.
        public List<Color> presets = new List<Color> { Color.white, Color.black, Color.red, Color.yellow, Color.green, Color.blue };

        // Setting another colour raises onValueChanged with it.
        public Color CurrentColor
        {
            get => color;
            set
            {
                if (color == value)
                    return;
                color = value;
                onValueChanged.Invoke(color);
            }
        }

        // The swatches, "Presets/Preset <RRGGBB>": a click on one makes its colour the current colour.
        void Awake()
        {
            var holder = new GameObject("Presets", typeof(RectTransform));
            holder.transform.SetParent(transform, false);
            foreach (var preset in presets)
            {
                var swatch = new GameObject("Preset " + ColorUtility.ToHtmlStringRGB(preset), typeof(RectTransform));
                swatch.transform.SetParent(holder.transform, false);
                swatch.AddComponent<Image>().color = preset;
                swatch.AddComponent<Button>().onClick.AddListener(() => CurrentColor = preset);
            }
        }
    }
}
