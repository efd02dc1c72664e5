/*
 * Mirrors a 3D object's world position, local rotation and local scale into reactive properties,
 * and applies inspector edits to the transform. A per-frame check on transform.hasChanged copies
 * the values. The inspector setters write the properties themselves and raise isFromInspector so
 * that check skips its copy. Both flags are cleared after the next fixed update.
 */
using System;
using Cysharp.Threading.Tasks;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// 3D AssetType Transform Track 용 Script
/// </summary>
public class TransformTracker : PropertyTracker
{
    public ReactiveProperty<Vector3> Position { get; } = new ReactiveProperty<Vector3>(Vector3.zero);
    public ReactiveProperty<Vector3> EulerAngle { get; } = new ReactiveProperty<Vector3>(Vector3.zero);
    public ReactiveProperty<Vector3> Scale { get; } = new ReactiveProperty<Vector3>(Vector3.zero);

    private IDisposable transformDisposable;

    /// <summary>
    /// Each inspector setter sets this, and the per-frame handler clears it after its fixed-update
    /// wait.
    /// </summary>
    private bool isFromInspector;

    public override TrackerType type => TrackerType.Transform;

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
        // Drops any earlier subscription before seeding and subscribing again.
        StopTracking();

        InitValues();

        transformDisposable = this
            .UpdateAsObservable()
            .Where(_ => transform.hasChanged)
            .Subscribe(async _ =>
           {
               if (!isFromInspector) //Prevent OnValueChange to fire
               {
                   Position.Value = transform.position;
                   EulerAngle.Value = transform.localEulerAngles;
                   Scale.Value = transform.localScale;
               }

               await UniTask.WaitForFixedUpdate();
               transform.hasChanged = false;
               isFromInspector = false;
           })
            .AddTo(this);
    }

    public override void StopTracking()
    {
        if (transformDisposable != null)
        {
            transformDisposable.Dispose();
            transformDisposable = null;
        }
    }

    private void InitValues()
    {
        Position.Value = transform.position;
        EulerAngle.Value = transform.localEulerAngles;
        Scale.Value = transform.localScale;
    }

    #region PropertyTrackerEvents

    public void SetPositionFromInspector(Vector3 p)
    {
        isFromInspector = true;
        transform.position = p;
        // Reads back from the transform, so Position holds the world position the transform
        // actually took.
        Position.Value = transform.position;
    }

    public void SetRotationFromInspector(Vector3 r)
    {
        isFromInspector = true;
        // EulerAngle keeps the requested angles rather than the transform's read-back: setting (0,
        // 370, 0) leaves EulerAngle at 370, while localEulerAngles reports 10.
        EulerAngle.Value = r;
        transform.localEulerAngles = EulerAngle.Value;
    }

    public void SetScaleFromInspector(Vector3 s)
    {
        isFromInspector = true;
        transform.localScale = s;
        Scale.Value = transform.localScale;
    }

    public void RestorePositionProperty()
    {
        Position.SetValueAndForceNotify(transform.position);
    }

    public void RestoreRotationProperty()
    {
        EulerAngle.SetValueAndForceNotify(transform.localEulerAngles);
    }

    public void RestoreSizeProperty()
    {
        Scale.SetValueAndForceNotify(transform.localScale);
    }

    #endregion
}
