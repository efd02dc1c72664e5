/*
 * Mirrors the color of an assigned PlacedAsset for the property view by polling it every frame,
 * and writes inspector colors back to that asset. The asset must be set, either serialized or
 * through SetPlacedAsset, before StartTracking, because InitValues reads it at once.
 */
using System;
using Vallerio.SpaceMaker.Authoring;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// 3D AssetType Track 하는 Script
/// </summary>
public class Style3DTracker : PropertyTracker
{
    public ReactiveProperty<Color> Color { get; } = new ReactiveProperty<Color>();

    private IDisposable styleDisposable;

    public override TrackerType type => TrackerType.Style3D;
    [SerializeField] private PlacedAsset placedAsset;

    /// <summary>
    /// This is null when the asset reports no color; callers then skip the update, so Color keeps
    /// its last value.
    /// </summary>
    private Color? GetColor => placedAsset.GetColor;

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
        StopTracking();

        InitValues();

        styleDisposable = this
            .UpdateAsObservable()
            .Select(_ => GetColor)
            .DistinctUntilChanged()
            .Subscribe(c =>
            {
                if (!c.HasValue)
                    return;
                Color.Value = c.Value;
            })
            .AddTo(this);
    }

    private void InitValues()
    {
        if (!GetColor.HasValue)
            return;
        Color.Value = GetColor.Value;
    }

    public void SetPlacedAsset(PlacedAsset placedAsset)
    {
        this.placedAsset = placedAsset;
    }

    public override void StopTracking()
    {
        if (styleDisposable != null)
        {
            styleDisposable.Dispose();
            styleDisposable = null;
        }
    }

    #region PropertyTrackerEvents

    public void SetColorFromInspector(Color c)
    {
        // Color is not set here; the next frame's poll picks up the asset's new color.
        SetColor(c);
        //스타일 기능에서는 UI에서 적용해긴 위한 용도로 사용했으나
        //dirty event가 다른기능들에 너무 많이 설정되어있고
        //캡쳐 문제로현재 방식을 채택.
    }

    public void RestoreColorProperty()
    {
        if (!GetColor.HasValue)
            return;
        Color.SetValueAndForceNotify(GetColor.Value);
    }

    private void SetColor(Color c)
    {
        placedAsset.SetColor(c);
    }

    #endregion
}
