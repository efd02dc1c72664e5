/*
 * Component kinds Object and Gizmo; Object is the default value 0.
 */
namespace Vallerio.SpaceMaker
{
    public enum ComponentType
    {
        Object,
        Gizmo
    }
}
