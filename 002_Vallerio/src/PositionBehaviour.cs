/*
 * Connects a TransformTracker's position to the inspector fields. Each emitted position is rounded
 * to three decimals and pushed as text to the X, Y, Z and combined events. The end-of-edit
 * handlers pass the typed text through ValueChecker and, on success, write a new position back to
 * the tracker. On failure they ask the tracker to restore the property. AddTo ends the
 * subscription when this GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

using UniRx;

using Vallerio.SpaceMaker;

public class PositionBehaviour : MonoBehaviour, IPropertyTrackerBinder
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
        transformTracker.Position
            .Subscribe((value) =>
            {
                onUpdateX.Invoke(System.Math.Round(value.x, 3).ToString());
                onUpdateY.Invoke(System.Math.Round(value.y, 3).ToString());
                onUpdateZ.Invoke(System.Math.Round(value.z, 3).ToString());
                // A position of (1.23456, 0, 2.5) gives "1.235", "0" and "2.5", and the combined
                // "1.235, 0, 2.5". ToString follows the current culture.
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
                // The new position is built from the current Position value and the parsed x.
                transformTracker?.SetPositionFromInspector(transformTracker.Position.Value.ToApply(x: value));
            },
            onFailed: transformTracker.RestorePositionProperty
        );
    }
    public void YValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        valueChecker.Check(
            text,
            onSucceed: (value) =>
            {
                transformTracker.SetPositionFromInspector(transformTracker.Position.Value.ToApply(y: value));
            },
            onFailed: transformTracker.RestorePositionProperty
        );
    }
    public void ZValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        valueChecker.Check(
            text,
            onSucceed: (value) =>
            {
                transformTracker.SetPositionFromInspector(transformTracker.Position.Value.ToApply(z: value));
            },
            onFailed: transformTracker.RestorePositionProperty
        );
    }
    public void GroupValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        // The combined field uses the three-value form of Check, so all components are supplied
        // together.
        valueChecker.Check(
            text,
            onSucceed: (x, y, z) =>
            {
                transformTracker.SetPositionFromInspector(transformTracker.Position.Value.ToApply(x, y, z));
            },
            onFailed: transformTracker.RestorePositionProperty
        );
    }
}
