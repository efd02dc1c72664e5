/*
 * Mirrors the color of the Graphic on the same GameObject into Color and applies inspector colors
 * to it. Instead of polling, it listens for the Graphic marking its vertices dirty, which a color
 * change does, and then copies the color.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 2d AssetType Track 하는 Script
/// </summary>
public class StyleTracker : PropertyTracker
{
    public ReactiveProperty<Color> Color { get; } = new ReactiveProperty<Color>();

    private Graphic graphic;

    private IDisposable styleDisposable;

    public override TrackerType type => TrackerType.Style;

    private void Awake()
    {
        graphic = GetComponent<Graphic>();
    }

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
        StopTracking();

        InitValues();

        styleDisposable = graphic
            .DirtyVerticesCallbackAsObservable()
            .Subscribe(_ => { Color.Value = graphic.color; })
            .AddTo(this);
    }

    private void InitValues()
    {
        Color.Value = graphic.color;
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
        // The Graphic's dirty-vertices callback then updates Color, so no direct write is needed.
        graphic.color = c;
    }

    public void RestoreColorProperty()
    {
        // Forces a notification, so a bound view redraws even when Color already matches.
        Color.SetValueAndForceNotify(graphic.color);
    }

    #endregion
}
