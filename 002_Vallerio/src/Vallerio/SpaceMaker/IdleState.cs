/*
 * Idle phase: no keys are embedded and there is no update work, so an idle asset ignores keyboard
 * shortcuts.
 */
namespace Vallerio.SpaceMaker
{
    public class IdleState : BaseState
    {
        public override StateType Type { get; } = StateType.Idle;
        protected override KeyControlAdapter Adapter { get; } = new();

        public IdleState(Context context, StateType nextType) : base(context, nextType) { }
    }
}
