/*
 * Moves a set of GameObjects into or out of the shared RecycleBin so deletions can be undone and
 * redone. isDelete sets the direction: when it is true, Redo pushes into the bin and Undo pulls
 * back under the parent, and when it is false both are reversed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vallerio.SpaceMaker.RedoUndo
{
    public class RecycleAction : IRedoUndoAction
    {
        protected List<GameObject> refObjects;
        protected GameObject refParentObject;
        protected bool isDelete;

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later changes to that list change what
        /// this action acts on.
        /// </summary>
        public RecycleAction(List<GameObject> gameObjects, GameObject parentObject, bool isDelete)
        {
            refObjects = gameObjects;
            refParentObject = parentObject;
            this.isDelete = isDelete;
        }

        public RecycleAction(GameObject gameObject, GameObject parentObject, bool isDelete)
        {
            refObjects = new List<GameObject>() { gameObject };
            refParentObject = parentObject;
            this.isDelete = isDelete;

        }
        
        void IRedoUndoAction.Redo()
        {
            // A null list makes both Redo and Undo do nothing.
            if (refObjects == null) return;

            if (isDelete)
            {
                PushRecycle();
            }
            else
            {
                PullRecycle();
            }
        }

        void IRedoUndoAction.Undo()
        {
            if (refObjects == null) return;
            
            if (isDelete)
            {
                PullRecycle();
            }
            else
            {
                PushRecycle();
            }
        }

        void IRedoUndoAction.Remove()
        {
       
        }

        void PushRecycle()
        {
            refObjects.ForEach(obj =>
            {
                // Destroyed objects are skipped.
                if (obj)
                {
                    InjectorSingleton<RecycleBin>.Instance.Insert(obj);
                }
            });
        }

        /// <summary>
        /// Each live object is looked up in the bin by its GetHashCode and restored under
        /// refParentObject; the removed value is discarded.
        /// </summary>
        void PullRecycle()
        {
            refObjects.ForEach(obj =>
            {
                if (obj)
                {
                    var hashCode = obj.GetHashCode();
                    InjectorSingleton<RecycleBin>.Instance.Remove(hashCode, refParentObject, out _);
                }
            });
        }

        /// <summary>
        /// Lists object names followed by the flag, as in "Assets : Chair Lamp , isDelete : True".
        /// </summary>
        public string DetailInfo()
        {
            string info = "Assets : ";
            refObjects.ForEach(obj =>
            {
                info = info + obj.name + " ";
            });

            info += $", isDelete : {isDelete}";
            return info;
        }
    }
}
