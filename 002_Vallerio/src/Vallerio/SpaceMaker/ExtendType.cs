/*
 * Extension kinds; Gizmo is the only member, at value 0.
 */
namespace Vallerio.SpaceMaker
{
    public enum ExtendType
    {
        Gizmo,
    }
}
