/*
 * Handles the Focus phase of an asset. On each update it handles the arrow, delete, copy and paste
 * shortcuts, then switches to Edit once the machine reports editing. Translate, delete and copy
 * are sent to the broker of the machine's GameObject.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public class FocusState : BaseState
    {
        public override StateType Type { get; } = StateType.Focus;
        protected override KeyControlAdapter Adapter { get; } = new KeyControlAdapter()
            .EmbeddingLayout().EmbeddingDelete().EmbeddingCopy().EmbeddingPaste();

        private StateMachine StateMachine { get; set; }

        public FocusState(Context context, StateType nextType) : base(context, nextType) { }

        public override void Config(GameObject go)
        {
            base.Config(go);
            this.StateMachine = go.GetComponent<StateMachine>();
        }

        internal void OnEnterFocus() => StateMachine.OnEnterFocus();

        internal void OnExitFocus() => StateMachine?.OnExitFocus();

        internal override void UpdateAndVisit()
        {
            // Passing this as a FocusState selects the adapter overload that records the focus
            // state, which the delete, copy and arrow handlers need.
            Adapter.OnVisit(this);

            if (StateMachine.isActiveAndEnabled &&
                StateMachine.IsEditing())
            {
                StateMachine.ChangeState(StateType.Edit);
            }
        }

        internal override void LateUpdateAndVisit() => base.LateUpdateAndVisit();

        internal void CommandTranslate(ref Vector3 deltaPos)
        {
            // The new position is the current one plus the summed arrow steps; for example,
            // (2,0,0) plus (0.1,0,0) gives (2.1,0,0).
            UniversalStateBroker.Instance(StateMachine.gameObject).UpdatePosition(StateMachine.transform.position + deltaPos);
        }

        internal void CommandDelete()
        {
            UniversalStateBroker.Instance(StateMachine.gameObject).CommandDelete(StateMachine);
        }

        internal void CommandCopy()
        {
            UniversalStateBroker.Instance(StateMachine.gameObject).CommandCopy(StateMachine);
        }
    }
}
