/*
 * Connects a TransformTracker's scale to the inspector fields. Each emitted scale is rounded to
 * three decimals and pushed as text to the X, Y, Z and combined events. The end-of-edit handlers
 * validate the typed text with ValueChecker and either set a new scale on the tracker or call
 * RestoreSizeProperty. AddTo ends the subscription when this GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

using UniRx;

using Vallerio.SpaceMaker;

public class ScaleBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<string> onUpdateX;
    [SerializeField] private UnityEvent<string> onUpdateY;
    [SerializeField] private UnityEvent<string> onUpdateZ;
    [SerializeField] private UnityEvent<string> onUpdateGroupValue;

    private TransformTracker transformTracker;

    public void ToBind(PropertyTracker tracker)
    {
        // Expects a TransformTracker; the cast yields null for any other tracker type.
        transformTracker = tracker as TransformTracker;
        transformTracker.Scale
            .Subscribe((value) =>
            {
                onUpdateX.Invoke(System.Math.Round(value.x, 3).ToString());
                onUpdateY.Invoke(System.Math.Round(value.y, 3).ToString());
                onUpdateZ.Invoke(System.Math.Round(value.z, 3).ToString());
                // A scale of (1, 1.0004, 2) gives "1", "1" and "2", and the combined "1, 1, 2",
                // because rounding to three decimals hides the 0.0004.
                onUpdateGroupValue.Invoke(string.Join(", ", System.Math.Round(value.x, 3), System.Math.Round(value.y, 3), System.Math.Round(value.z, 3)).ToString());
            }).AddTo(this);
    }
    private ValueChecker valueChecker = new ValueChecker();
    public void XValueOnEndEdit(string text)
    {
        // Edits that arrive before ToBind are ignored.
        if (transformTracker == null) return;
        valueChecker.Check(
            text,
            onSucceed: (value) =>
            {
                // The new scale is built from the current Scale value and the parsed x.
                transformTracker.SetScaleFromInspector(transformTracker.Scale.Value.ToApply(x: value));
            },
            onFailed: transformTracker.RestoreSizeProperty
        );
    }
    public void YValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        valueChecker.Check(
            text,
            onSucceed: (value) =>
            {
                transformTracker.SetScaleFromInspector(transformTracker.Scale.Value.ToApply(y: value));
            },
            onFailed: transformTracker.RestoreSizeProperty
        );
    }
    public void ZValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        valueChecker.Check(
            text,
            onSucceed: (value) =>
            {
                transformTracker.SetScaleFromInspector(transformTracker.Scale.Value.ToApply(z: value));
            },
            onFailed: transformTracker.RestoreSizeProperty
        );
    }
    public void GroupValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        // The combined field supplies all three parsed components at once.
        valueChecker.Check(
            text,
            onSucceed: (x, y, z) =>
            {
                transformTracker.SetScaleFromInspector(transformTracker.Scale.Value.ToApply(x, y, z));
            },
            onFailed: transformTracker.RestoreSizeProperty
        );
    }
}
