/*
 * Focus-specific versions of the state hooks, chosen over StateComposer's when the receiver is
 * typed as FocusState. Both Enter forms skip a null machine; otherwise they bind the state to the
 * machine's GameObject before calling OnEnterFocus, and the pointer data is ignored. Exit and the
 * update hooks forward directly, and Exit does nothing if Enter never set a machine.
 */
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public static class FocusComposer
    {
        public static void Enter(this FocusState state, StateMachine stateMachine, PointerEventData eventData)
        {
            if (stateMachine != null)
            {
                state.Config(stateMachine.gameObject);
                state.OnEnterFocus();
            }
        }

        public static void Enter(this FocusState state, StateMachine stateMachine)
        {
            if (stateMachine != null)
            {
                state.Config(stateMachine.gameObject);
                state.OnEnterFocus();
            }
        }

        public static void Exit(this FocusState state, StateMachine stateMachine, PointerEventData eventData) => state.OnExitFocus();

        public static void Exit(this FocusState state, StateMachine stateMachine) => state.OnExitFocus();

        public static void UpdateLogic(this FocusState state, StateMachine stateMachine) => state.UpdateAndVisit();

        public static void UpdatePhysics(this FocusState state, StateMachine stateMachine) => state.LateUpdateAndVisit();
    }
}
