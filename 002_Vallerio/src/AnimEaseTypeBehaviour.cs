/*
 * Keeps an AnimEaseType dropdown in step with an AnimationTracker: Awake passes the enum's Type to
 * configDropdown, and EaseType values select the dropdown entry by numeric value. A picked index
 * is cast back, checked by ValueChecker and applied with SetAnimEaseType.
 */
using Vallerio.SpaceMaker;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class AnimEaseTypeBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private UnityEvent<Type> configDropdown;
    [SerializeField] private UnityEvent<int> onUpdateType;

    private ValueChecker valueChecker = new ValueChecker();

    private AnimationTracker animationTracker;

    [SerializeField] TMP_Dropdown dropdown;

    [SerializeField, DisplayWithoutEdit] private AnimEaseType easeType;

    private void Awake()
    {
        var type = easeType.GetType();
        configDropdown.Invoke(type);
    }

    public void ToBind(PropertyTracker tracker)
    {
        animationTracker = tracker as AnimationTracker;

        animationTracker.EaseType.Subscribe(value =>
        {
            dropdown.SetValueWithoutNotify((int)value);

        }).AddTo(this);

    }

    public void OnSelectAnimType(int index)
    {
        // The index is cast straight to the enum, so option order must match the enum's numeric
        // values; index 2 becomes the member valued 2.
        var selectedType = (AnimEaseType)index;

        valueChecker.Check(selectedType,
            (type) =>
            {
                animationTracker.SetAnimEaseType(type);
            },
            animationTracker.RestoreAnimProperty);
    }
}
