/*
 * Edit-specific versions of the state hooks; when the receiver is typed as EditState they are
 * chosen over StateComposer's BaseState versions. Enter binds the state to the machine's
 * GameObject before OnEnterEdit reads it, while Exit and the update hooks forward straight to the
 * state.
 */
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public static class EditComposer
    {
        public static void Enter(this EditState state, StateMachine stateMachine, PointerEventData eventData) => state.Enter(stateMachine);

        public static void Enter(this EditState state, StateMachine stateMachine)
        {
            state.Config(stateMachine.gameObject);
            state.OnEnterEdit();
        }

        public static void Exit(this EditState state, StateMachine stateMachine, PointerEventData eventData) => state.Exit(stateMachine);

        public static void Exit(this EditState state, StateMachine stateMachine) => state.OnExitEdit();

        public static void UpdateLogic(this EditState state, StateMachine stateMachine) => state.UpdateAndVisit();

        public static void UpdatePhysics(this EditState state, StateMachine stateMachine) => state.LateUpdateAndVisit();
    }
}
