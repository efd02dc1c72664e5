/*
 * Links an animation tracker's Iteration stream to a bool UI event, and sends user toggles back
 * through a ValueChecker with a setter and a restore callback. ToBind must run before
 * OnUpdateAnimIteration, which reads the stored tracker.
 */
using Vallerio.SpaceMaker;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class IterationBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField]
    private UnityEvent<bool> onUpdateToggle;

    private AnimationTracker animationTracker;

    private ValueChecker valueChecker = new ValueChecker();

    public void ToBind(PropertyTracker tracker)
    { 
        this.animationTracker = tracker as AnimationTracker;
        // AddTo(this) ties the UniRx subscription to this component, so it is disposed when the
        // component is destroyed.
        this.animationTracker.Iteration.Subscribe(value =>
        {
            this.onUpdateToggle.Invoke(value);
        }).AddTo(this);
    }

    public void OnUpdateAnimIteration(bool isOn)
    { 
        valueChecker.Check(isOn, value =>
        {
            this.animationTracker.SetAnimIteration(value);
        }, this.animationTracker.RestoreAnimProperty);
    }
}
