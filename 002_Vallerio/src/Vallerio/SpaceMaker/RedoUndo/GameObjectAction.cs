/*
 * Records an activation change on one GameObject for undo and redo, optionally chaining a related
 * action that is replayed in the same direction right after it.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.RedoUndo
{
    public class GameObjectAction : IRedoUndoAction
    {
        private readonly GameObject refObject;
        private readonly bool oldActive;
        private readonly bool newActive;
        private readonly IRedoUndoAction relationAction;

        public GameObjectAction(GameObject gameObject, bool oldActive, bool newActive, IRedoUndoAction action)
        {
            refObject = gameObject;
            this.oldActive = oldActive;
            this.newActive = newActive;
            this.relationAction = action;
        }

        /// <summary>
        /// A destroyed object skips both its own change and the related action.
        /// </summary>
        void IRedoUndoAction.Redo()
        {
            if (!refObject) return;
            
            refObject.SetActive(newActive);
            relationAction?.Redo();
        }

        /// <summary>
        /// Restores oldActive first, then undoes the related action.
        /// </summary>
        void IRedoUndoAction.Undo()
        {
            if (!refObject) return;
            
            refObject.SetActive(oldActive);
            relationAction?.Undo();
        }

        public string DetailInfo()
        {
            return $"{ToString()} {refObject}";
        }
    }
}
