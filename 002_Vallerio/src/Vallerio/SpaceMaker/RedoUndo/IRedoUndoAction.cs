/*
 * Contract for undoable steps; Remove has an empty default body, so implementers may skip it.
 */
namespace Vallerio.SpaceMaker.RedoUndo
{
    public interface IRedoUndoAction
    {
        void Redo();
        void Undo();
        string DetailInfo();

        void Remove()
        {
        }
    }
}
