/*
 * Clipboard content kinds; Clear is 0, so a default value means Clear.
 */
namespace Vallerio.SpaceMaker
{
    public enum ClipboardType
    {
        Clear,
        String,
        StateMachine,
        SceneStateMachine,
        GameObject,
    }
}
