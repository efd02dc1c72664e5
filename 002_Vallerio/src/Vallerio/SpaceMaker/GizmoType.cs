/*
 * Gizmo tools Select, Position, Scale and Rotation, with None last at 4.
 */
namespace Vallerio.SpaceMaker
{
    public enum GizmoType
    {
        Select,
        Position,
        Scale,
        Rotation,
        None
    }
}
