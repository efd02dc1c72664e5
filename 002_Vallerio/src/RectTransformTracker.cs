/*
 * Mirrors a UI element's RectTransform position, local rotation, local scale and rect size into
 * reactive properties, and applies inspector edits back to it. StartTracking seeds the values.
 * Each frame it then checks for a dimension change flagged by OnRectTransformDimensionsChange or
 * for the transform's hasChanged flag. On either, it copies all five values and clears the flags
 * after the next fixed update. Width and height edits also resize the BoxCollider to match.
 */
using System;
using Cysharp.Threading.Tasks;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// RectTransform Track 하는 PropertyTracker
/// </summary>
public class RectTransformTracker : PropertyTracker
{
    public ReactiveProperty<Vector3> Position { get; } = new ReactiveProperty<Vector3>(Vector3.zero);
    public ReactiveProperty<Vector3> Rotation { get; } = new ReactiveProperty<Vector3>(Vector3.zero);
    /// <summary>
    /// Scale reads as zero until StartTracking runs InitValues.
    /// </summary>
    public ReactiveProperty<Vector3> Scale { get; } = new ReactiveProperty<Vector3>(Vector3.zero);
    public ReactiveProperty<float> Width { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> Height { get; } = new ReactiveProperty<float>();

    private readonly ReactiveProperty<bool> hasRectChanged = new ReactiveProperty<bool>(false);
    private RectTransform rectTransform;
    private BoxCollider boxCollider;

    private IDisposable rectTransformDisposable;

    public override TrackerType type => TrackerType.RectTransform;

    protected override void Awake()
    {
        base.Awake();
        rectTransform = GetComponent<RectTransform>();
        boxCollider = GetComponent<BoxCollider>();
    }

    private void OnRectTransformDimensionsChange()
    {
        // Flags the change for the per-frame check set up in StartTracking; outside play mode
        // nothing is flagged.
        if (Application.isPlaying)
        {
            hasRectChanged.Value = true;
        }
    }

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
        // Disposes any earlier subscription, so calling StartTracking again does not add a second
        // per-frame copy.
        StopTracking();

        InitValues();

        rectTransformDisposable = this
            .UpdateAsObservable()
            .Where(_ => hasRectChanged.Value || rectTransform.hasChanged)
            .Subscribe(async _ =>
            {
                Position.Value = rectTransform.position;
                Rotation.Value = rectTransform.localEulerAngles;
                Scale.Value = rectTransform.localScale;

                Width.Value = rectTransform.rect.width;
                Height.Value = rectTransform.rect.height;

                // The flags stay set until this wait ends, so the filter can pass again on frames
                // before then and the values are copied again. Clearing them afterwards stops
                // copying until the next change.
                await UniTask.WaitForFixedUpdate();
                hasRectChanged.Value = false;
                transform.hasChanged = false;
                rectTransform.hasChanged = false;
            })
            .AddTo(this);
    }

    public override void StopTracking()
    {
        if (rectTransformDisposable != null)
        {
            rectTransformDisposable.Dispose();
            rectTransformDisposable = null;
        }
    }

    private void InitValues()
    {
        Position.Value = rectTransform.position;
        Rotation.Value = rectTransform.localEulerAngles;
        Scale.Value = rectTransform.localScale;

        Width.Value = rectTransform.rect.width;
        Height.Value = rectTransform.rect.height;
    }

    #region PropertyTrackerEvents

    public void SetPositionFromInspector(Vector3 p)
    {
        rectTransform.position = p;
    }

    public void SetRotationFromInspector(Vector3 r)
    {
        rectTransform.localEulerAngles = r;
    }

    public void SetScaleFromInspector(Vector3 s)
    {
        rectTransform.localScale = s;
    }

    public void SetWidthFromInspector(float w)
    {
        rectTransform.SetSizeDelta(width: w);
        // Keeps the collider's x extent equal to the new width, so hit testing matches the resized
        // rect. Awake must have found a BoxCollider on the object.
        boxCollider.size = new Vector2(w, boxCollider.size.y);
    }

    public void SetHeightFromInspector(float h)
    {
        rectTransform.SetSizeDelta(height: h);
        boxCollider.size = new Vector2(boxCollider.size.x, h);
    }

    public void RestorePositionProperty()
    {
        // Forces a notification even if Position already holds this value, so bound fields showing
        // an unapplied edit get the live value back. The other Restore methods do the same for
        // their own property.
        Position.SetValueAndForceNotify(rectTransform.position);
    }

    public void RestoreOrientationProperty()
    {
        Rotation.SetValueAndForceNotify(rectTransform.localEulerAngles);
    }

    public void RestoreSizeProperty()
    {
        Scale.SetValueAndForceNotify(rectTransform.localScale);
    }

    public void RestoreWidth()
    {
        Width.SetValueAndForceNotify(rectTransform.rect.width);
    }

    public void RestoreHeight()
    {
        Height.SetValueAndForceNotify(rectTransform.rect.height);
    }

    #endregion
}
