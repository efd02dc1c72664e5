/*
 * Binds a name field to an AnimationTracker: the tracker's Name is pushed unchanged to
 * onUpdateName, and text ending an edit is logged, checked by ValueChecker and passed to SetName.
 */
using System;
using Vallerio.SpaceMaker;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class AnimNameBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<string> onUpdateName;
    
    private ValueChecker valueChecker = new ValueChecker();

    private AnimationTracker animationTracker;

    public void ToBind(PropertyTracker tracker)
    {
        animationTracker = tracker as AnimationTracker;

        animationTracker.Name.Subscribe(value =>
        {
            onUpdateName.Invoke(value);
        }).AddTo(this);

    }

    /// <summary>
    /// The parameter hides the component's own name property inside this method; here it is the
    /// edited text.
    /// </summary>
    public void OnEndEditName(string name)
    {
        Debug.Log(">>>OnEndEditName:: " + name);
        valueChecker.Check(name,
            (a) =>
            {
                animationTracker.SetName(a);
            },
            animationTracker.RestoreAnimProperty);
    }
}
