/*
 * Wraps a StateMachine in an undo entry that forwards Redo and Undo to the machine's own virtual
 * Redo and Undo, and does nothing once the machine is destroyed.
 */
namespace Vallerio.SpaceMaker.RedoUndo
{
    public class StateMachineAction : IRedoUndoAction
    {
        private readonly StateMachine refStateMachine;

        public StateMachineAction(StateMachine stateMachine)
        {
            refStateMachine = stateMachine;
        }

        void IRedoUndoAction.Redo()
        {
            if (!refStateMachine) return;
            
            refStateMachine.Redo();
        }

        void IRedoUndoAction.Undo()
        {
            if (!refStateMachine) return;
            
            refStateMachine.Undo();
        }

        public string DetailInfo()
        {
            return $"{refStateMachine.name}";
        }
    }
}
