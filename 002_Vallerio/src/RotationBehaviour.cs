/*
 * Connects a TransformTracker's Euler angles to the inspector fields. Each new angle is rounded to
 * three decimals and pushed as text to the X, Y, Z and combined events. The end-of-edit handlers
 * validate the typed text with ValueChecker and either set a new rotation on the tracker or call
 * RestoreRotationProperty. AddTo ends the subscription when this GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

using UniRx;

using Vallerio.SpaceMaker;

public class RotationBehaviour : MonoBehaviour, IPropertyTrackerBinder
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
        // DistinctUntilChanged drops an emission equal to the previous one, so repeated angles do
        // not rewrite the fields.
        transformTracker.EulerAngle
            .DistinctUntilChanged()
            .Subscribe((value) =>
            {
                onUpdateX?.Invoke(System.Math.Round(value.x, 3).ToString());
                onUpdateY?.Invoke(System.Math.Round(value.y, 3).ToString());
                onUpdateZ?.Invoke(System.Math.Round(value.z, 3).ToString());
                // An angle of (90, 45.12345, 0) gives "90", "45.123" and "0", and the combined
                // "90, 45.123, 0".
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
                // The new angle is built from the current EulerAngle value and the parsed x.
                transformTracker.SetRotationFromInspector(transformTracker.EulerAngle.Value.ToApply(x: value));
            },
            onFailed: transformTracker.RestoreRotationProperty
        );
    }
    public void YValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        valueChecker.Check(
            text,
            onSucceed: (value) =>
            {
                transformTracker.SetRotationFromInspector(transformTracker.EulerAngle.Value.ToApply(y: value));
            },
            onFailed: transformTracker.RestoreRotationProperty
        );
    }
    public void ZValueOnEndEdit(string text)
    {
        if (transformTracker == null) return;
        valueChecker.Check(
            text,
            onSucceed: (value) =>
            {
                transformTracker.SetRotationFromInspector(transformTracker.EulerAngle.Value.ToApply(z: value));
            },
            onFailed: transformTracker.RestoreRotationProperty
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
                transformTracker.SetRotationFromInspector(transformTracker.EulerAngle.Value.ToApply(x, y, z));
            },
            onFailed: transformTracker.RestoreRotationProperty
        );
    }
}
