/*
 * Keeps an AnimType dropdown in step with an AnimationTracker: Awake passes the enum's Type to
 * configDropdown, tracker Type values select entries by numeric value, and a selected index is
 * cast back to AnimType and checked by ValueChecker.
 */
using Vallerio.SpaceMaker;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class AnimTypeBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<Type> configDropdown;
    [SerializeField] private UnityEvent<int> onUpdateType;

    private ValueChecker valueChecker = new ValueChecker();

    private AnimationTracker animationTracker;

    [SerializeField] TMP_Dropdown dropdown;

    [SerializeField, DisplayWithoutEdit] private AnimType animType;

    private void Awake()
    {
        var type = animType.GetType();
        configDropdown.Invoke(type);
    }

    public void ToBind(PropertyTracker tracker)
    {
        animationTracker = tracker as AnimationTracker;

        animationTracker.Type.Subscribe(value =>
        {
            dropdown.SetValueWithoutNotify((int)value);

        }).AddTo(this);

    }

    public void OnSelectAnimType(int index)
    {
        var selectedType = (AnimType)index;

        valueChecker.Check(selectedType, 
            (type) => 
            {
                // A checked selection is not set through a setter; it is raised on the tracker's
                // OnChangeAnimType event, so the change reaches whatever is subscribed there.
                animationTracker.OnChangeAnimType.Invoke(type);
            },
            animationTracker.RestoreAnimProperty);
    }
}
