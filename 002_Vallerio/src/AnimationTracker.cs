/*
 * Mirrors the settings of one PlacedAssetAnimation on the same GameObject into reactive properties
 * for the property view, and pushes edits back to it. Awake pairs the tracker with its animation
 * by component order. StartTracking copies the animation's current values in. Each Set method
 * raises the matching event on the animation and then updates the local property. DestroyTracker
 * removes both components of the pair together.
 */
using System;
using Vallerio.SpaceMaker.Authoring;
using UniRx;
using UnityEngine;

public class AnimationTracker : PropertyTracker
{
    #region PropertyTrackerComponents

    /// <summary>
    /// These defaults hold only until StartTracking copies the paired animation's values over them.
    /// </summary>
    public ReactiveProperty<AnimType> Type { get; } = new ReactiveProperty<AnimType>(AnimType.Position);
    public ReactiveProperty<string> Name { get; } = new ReactiveProperty<string>("Animation");
    public ReactiveProperty<AnimEaseType> EaseType { get; } = new ReactiveProperty<AnimEaseType>(AnimEaseType.Linear);
    public ReactiveProperty<float> Duration { get; } = new ReactiveProperty<float>(3.0f);
    public ReactiveProperty<float> Delay { get; } = new ReactiveProperty<float>(0.0f);
    public ReactiveProperty<bool> Iteration { get; } = new ReactiveProperty<bool>(false);
    public ReactiveProperty<AnimDirection> Direction { get; } = new ReactiveProperty<AnimDirection>(AnimDirection.Forward);

    #endregion

    private PlacedAssetAnimation basicAnim;
    /// <summary>
    /// Awake assigns SetAnimType here, so invoking this delegate changes the type on both the
    /// animation and this tracker unless a caller replaces it.
    /// </summary>
    public Action<AnimType> OnChangeAnimType;

    public override TrackerType type => TrackerType.Animation;

    protected override void Awake()
    {
        base.Awake();
        isRemovable = true;
        MapBasicAnimation();
        OnChangeAnimType = SetAnimType;
    }

    /// <summary>
    ///  Component List 내에서 본인 순서와 동일한 순서의 PlacedAssetAnimation Component 가져오기
    /// </summary>
    private void MapBasicAnimation()
    {
        // Pairs by position: with trackers [A, B] and animations [X, Y] on the object, B finds
        // index 1 and takes Y. The object needs at least as many PlacedAssetAnimation components
        // as trackers, in matching order.
        var animTrackerList = GetComponents<AnimationTracker>();
        var basicAnimList = GetComponents<PlacedAssetAnimation>();
        var index = Array.IndexOf(animTrackerList, this);
        basicAnim = basicAnimList[index];
    }

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
        UpdateValues();
    }

    public override void StopTracking()
    {
    }

    private void UpdateValues()
    {
        Type.Value = basicAnim.Type;
        Name.Value = basicAnim.Name;
        Duration.Value = basicAnim.Duration;
        EaseType.Value = basicAnim.EaseType;
        Delay.Value = basicAnim.Delay;
        Iteration.Value = basicAnim.Iteration;
        Direction.Value = basicAnim.Direction;
    }

    #region PropertyTrackerEvents

    public void SetAnimType(AnimType type)
    {
        // The animation is told first and Type is set second, so subscribers to Type react after
        // the animation has received the value. The other setters below follow the same order.
        basicAnim.OnSetAnimType.Invoke(type);
        Type.Value = type;
    }

    public void SetName(string name)
    {
        basicAnim.OnSetAnimName.Invoke(name);
        Name.Value = name;
    }

    public void SetAnimIteration(bool isLoop)
    {
        basicAnim.OnSetAnimIteration.Invoke(isLoop);
        Iteration.Value = isLoop;
    }

    public void SetAnimEaseType(AnimEaseType type)
    {
        basicAnim.OnSetAnimEaseType.Invoke(type);
        EaseType.Value = type;
    }

    public void SetDelay(float delay)
    {
        basicAnim.OnSetAnimDelay.Invoke(delay);
        Delay.Value = delay;
    }

    public void SetDuration(float duration)
    {
        basicAnim.OnSetAnimDuration.Invoke(duration);
        Duration.Value = duration;
    }

    public void SetAnimDirection(AnimDirection direction)
    {
        basicAnim.OnSetAnimDirection.Invoke(direction);
        Direction.Value = direction;
    }

    public void RestoreAnimProperty()
    {
        // Forces a notification even when Type already equals the animation's type, so bound views
        // redraw with it. Only the type is restored.
        Type.SetValueAndForceNotify(basicAnim.Type);
    }

    #endregion

    public override void DestroyTracker()
    {
        Destroy(basicAnim);
        Destroy(this);
    }
}
