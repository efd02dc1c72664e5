// Stand-in for HSVPicker (HSVPicker): the colour picker's current colour and its change event (the picker's sliders and boxes are not drawn).
using System;
using UnityEngine;
using UnityEngine.Events;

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
    }
}
