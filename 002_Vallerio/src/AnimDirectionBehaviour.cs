/*
 * Keeps an AnimDirection dropdown and an AnimationTracker in step. Awake hands the enum's Type to
 * configDropdown, and tracker Direction values set the dropdown index. A selected index is cast
 * back to AnimDirection, checked by ValueChecker and sent to SetAnimDirection.
 */
using Vallerio.SpaceMaker;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class AnimDirectionBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<Type> configDropdown;
    [SerializeField] private UnityEvent<int> onUpdateType;

    private ValueChecker valueChecker = new ValueChecker();

    private AnimationTracker animationTracker;

    [SerializeField] TMP_Dropdown dropdown;

    [SerializeField, DisplayWithoutEdit] private AnimDirection animDirection;

    private void Awake()
    {
        var type = animDirection.GetType();
        configDropdown.Invoke(type);
    }

    public void ToBind(PropertyTracker tracker)
    {
        animationTracker = tracker as AnimationTracker;

        animationTracker.Direction.Subscribe(value =>
        {
            // Sets the index silently, so the dropdown's own change listeners do not fire for a
            // value that came from the tracker.
            dropdown.SetValueWithoutNotify((int)value);

        }).AddTo(this);

    }

    public void OnSelectAnimDirection(int index)
    {
        var selectedDirection = (AnimDirection)index;

        valueChecker.Check(selectedDirection,
            (dir) =>
            {
                animationTracker.SetAnimDirection(dir);
            },
            animationTracker.RestoreAnimProperty);
    }
}
