/*
 * States None, Idle, Focus and Edit; None is the default value 0.
 */
namespace Vallerio.SpaceMaker
{
    public enum StateType
    {
        None,
        Idle,
        Focus,
        Edit
    }
}
