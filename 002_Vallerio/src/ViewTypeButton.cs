/*
 * Tooltip button that toggles between two PlayStateItems, starting at stateA; each click flips the
 * state, updates tooltip and icon, and posts the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VallerioUtils;
using VallerioXR.Place;

public class ViewTypeButton : TooltipButton
{
    [SerializeField]
    private PlayStateItem stateA; // 2D
    [SerializeField]
    private PlayStateItem stateB; // 3D

    public Event<PlayStateItem> OnChangePlayState = new Event<PlayStateItem>();
    [SerializeField]
    private PlayStateItem currentState;

    internal override void Awake()
    {
        base.Awake();
        currentState = stateA;
        Config(stateA.tooltip, stateA.icon);
    }

    internal override void OnButtonClick()
    {
        ChangeState();
        Config(currentState.tooltip, currentState.icon);

        OnChangePlayState.Post(currentState);
    }

    /// <summary>
    /// 2D <-> 3D 상태변경
    /// </summary>
    private void ChangeState()
    {
        // Reference comparison: any current value other than stateA moves to stateA, so the toggle
        // recovers from an unexpected state.
        currentState = currentState == stateA ? stateB : stateA;
    }
}
