/*
 * Common base for the asset states. Each state carries its type, the type it hands over to, the
 * shared Context, and the GameObject set by Config, through which paste, redo and undo are sent to
 * that object's UniversalStateBroker.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public abstract class BaseState
    {
        public abstract StateType Type { get; }
        protected abstract KeyControlAdapter Adapter { get; }
        public StateType NextType { get; }
        internal Context Context { get; }

        protected GameObject relationObject;

        public BaseState(Context context, StateType nextType)
        {
            Context = context;
            this.NextType = nextType;
        }

        /// <summary>
        /// Must run before any Command call, since those calls look up the broker from
        /// relationObject.
        /// </summary>
        public virtual void Config(GameObject go)
        {
            relationObject = go;
        }

        internal virtual void UpdateAndVisit() { }
        internal virtual void LateUpdateAndVisit() { }

        internal void CommandPaste()
        {
            UniversalStateBroker.Instance(relationObject).CommandPaste();
        }

        internal virtual void CommandRedo()
        {
            UniversalStateBroker.Instance(relationObject).CommandRedo();
        }

        internal virtual void CommandUndo()
        {
            UniversalStateBroker.Instance(relationObject).CommandUndo();
        }
    }
}
