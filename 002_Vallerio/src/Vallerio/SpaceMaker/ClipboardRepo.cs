/*
 * Base for clipboard entries: Type names the payload kind, and Execute applies it.
 */
namespace Vallerio.SpaceMaker
{
    public abstract class ClipboardRepo
    {
        public abstract ClipboardType Type { get; }

        public abstract void Execute();
    }
}
