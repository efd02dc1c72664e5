/*
 * Handles the Edit phase of an asset. On entry it blocks map key input and snapshots the
 * transform. On each update it returns to Focus once the machine stops editing. On exit it
 * restores input and records one undo step if the transform changed.
 */
using Vallerio.SpaceMaker.RedoUndo;
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public class EditState : BaseState
    {
        public override StateType Type { get; } = StateType.Edit;
        /// <summary>
        /// No keys are embedded, so visiting this adapter handles no shortcuts.
        /// </summary>
        protected override KeyControlAdapter Adapter { get; } = new();

        private StateMachine StateMachine { get; set; }

        private TransformData beginTransformData;

        public EditState(Context context, StateType nextType) : base(context, nextType) { }

        public override void Config(GameObject go)
        {
            base.Config(go);
            this.StateMachine = go.GetComponent<StateMachine>();
        }

        internal override void UpdateAndVisit()
        {
            Adapter.OnVisit(this);

            // An inactive or disabled machine stays in Edit until it is enabled again.
            if (StateMachine.isActiveAndEnabled &&
                !StateMachine.IsEditing())
            {
                StateMachine.ChangeState(StateType.Focus);
            }
        }

        internal override void LateUpdateAndVisit()
        {
            base.LateUpdateAndVisit();

            (StateMachine as AssetStateMachine).boundingBox.UpdateBoxOutline();
        }

        internal void OnEnterEdit()
        {
            UniversalStateBroker.Instance(relationObject)?.DisableMapKeyInput();
            beginTransformData = TransformAction.GenTransformData(relationObject);
            StateMachine.isToggleClicked = false;
            StateMachine.isDropdownValueChanged = false;
        }

        internal void OnExitEdit()
        {
            UniversalStateBroker.Instance(relationObject).EnableMapKeyInput();

            var diff = TransformAction.GenTransformData(relationObject);
            // Example: a move from (0,0,0) to (1,0,0) pushes one TransformAction holding both
            // poses; an unchanged transform pushes nothing, and the snapshot is replaced on the
            // next entry.
            if (beginTransformData != null && !TransformAction.Equals(diff, beginTransformData))
            {
                UniversalStateBroker.Instance(relationObject).PushTransformAction(
                    new TransformAction(relationObject, beginTransformData, diff));
                beginTransformData = null;
            }
        }
    }
}
