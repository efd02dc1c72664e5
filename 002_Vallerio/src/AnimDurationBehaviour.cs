/*
 * Binds a duration field to an AnimationTracker: tracker Duration changes reach onUpdateDuration
 * as text, and edited text passes through ValueChecker before SetDuration, with
 * RestoreAnimProperty given as the other callback.
 */
using System;
using Vallerio.SpaceMaker;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class AnimDurationBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<string> onUpdateDuration;

    private ValueChecker valueChecker = new ValueChecker();

    private AnimationTracker animationTracker;

    public void ToBind(PropertyTracker tracker)
    {
        // AddTo(this) disposes the subscription when this component's GameObject is destroyed.
        animationTracker = tracker as AnimationTracker;

        animationTracker.Duration.Subscribe(value =>
        {
            onUpdateDuration.Invoke(value.ToString());
        }).AddTo(this);

    }

    public void OnEndEditDuration(string duration)
    {
        Debug.Log(">>>OnEndEditDuration:: " + duration);
        valueChecker.Check(duration,
            (value) =>
            {
                animationTracker.SetDuration(value);
            },
            animationTracker.RestoreAnimProperty);
    }
}
