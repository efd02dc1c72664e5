/*
 * Origins a command can come from; SelfEvent is the default value 0.
 */
namespace Vallerio.SpaceMaker
{
    public enum CommandSource
    {
        SelfEvent,
        InnerEvent,
        UniversalEvnet,
    }
}
