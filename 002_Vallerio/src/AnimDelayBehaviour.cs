/*
 * Binds a delay field to an AnimationTracker: each tracker Delay value is pushed to onUpdateDelay
 * as text, and edited text goes through ValueChecker before it reaches SetDelay.
 */
using System;
using Vallerio.SpaceMaker;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class AnimDelayBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<string> onUpdateDelay;

    private ValueChecker valueChecker = new ValueChecker();

    private AnimationTracker animationTracker;

    public void ToBind(PropertyTracker tracker)
    {
        // ToBind must receive an AnimationTracker; any other tracker leaves this field null and
        // the Subscribe call throws.
        animationTracker = tracker as AnimationTracker;

        animationTracker.Delay.Subscribe(value =>
        {
            onUpdateDelay.Invoke(value.ToString());
        }).AddTo(this);

    }

    public void OnEndEditDelay(string delay)
    {
        Debug.Log(">>>OnEndEditDelay:: " + delay);
        valueChecker.Check(delay, 
            (a) =>
            {
                animationTracker.SetDelay(a);
            },
            animationTracker.RestoreAnimProperty);
    }
}
