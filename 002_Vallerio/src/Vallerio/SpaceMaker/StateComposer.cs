/*
 * Default hooks for any state: a pointer click or a new asset instance switches the machine to
 * Focus, ClearState switches it to Idle whatever the command source, and every other hook does
 * nothing. Extension methods bind on the receiver's static type. A call made through a BaseState
 * reference therefore runs these hooks even for an EditState or FocusState. The composers for
 * those types apply only when the receiver is typed as them.
 */
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public static class StateComposer
    {
        public static void ClearState(this BaseState state, StateMachine stateMachine, CommandSource a)
            => stateMachine.ChangeState(StateType.Idle);

        /// <summary>
        /// The one-argument form forwards null pointer data to the two-argument form, which is
        /// empty here.
        /// </summary>
        public static void Enter(this BaseState state, StateMachine stateMachine) => state.Enter(stateMachine, null);
        public static void Enter(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void Exit(this BaseState state, StateMachine stateMachine) => state.Exit(stateMachine, null);
        public static void Exit(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void UpdateLogic(this BaseState state, StateMachine stateMachine) { }

        public static void UpdatePhysics(this BaseState state, StateMachine stateMachine) { }

        public static void OnPointerClick(this BaseState state, StateMachine stateMachine, PointerEventData eventData)
            => stateMachine.ChangeState(StateType.Focus, eventData);

        public static void OnPointerDoubleClick(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void OnPointerEnter(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void OnPointerExit(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void OnBeginDrag(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void OnDrag(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void OnEndDrag(this BaseState state, StateMachine stateMachine, PointerEventData eventData) { }

        public static void OnAssetInstantiated(this BaseState state, StateMachine stateMachine)
            => stateMachine.ChangeState(StateType.Focus);
    }
}
