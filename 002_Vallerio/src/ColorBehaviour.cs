/*
 * Links a colour field and a colour picker to a Style3DTracker: Color values go out through
 * onUpdateColor, typed hex text is checked by CheckHexColor, and picker colours go straight to
 * SetColorFromInspector.
 */
using Vallerio.SpaceMaker;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class ColorBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<Color> onUpdateColor;

    private ValueChecker valueChecker = new ValueChecker();

    private Style3DTracker style3DTracker;

    public void ToBind(PropertyTracker tracker)
    {
        style3DTracker = tracker as Style3DTracker;

        style3DTracker.Color.Subscribe(value =>
        {
            onUpdateColor?.Invoke(value);
        }).AddTo(this);
    }

    public void ColorValueOnEndEdit(string value)
    {
        valueChecker.CheckHexColor(value, style3DTracker.SetColorFromInspector, style3DTracker.RestoreColorProperty);
    }

    public void OnChangeColorWithColorPicker(Color color)
    {
        // Picker colours skip ValueChecker, since they arrive as a Color already.
        style3DTracker.SetColorFromInspector(color);
    }
}
