/*
 * A single X, Y or Z axis, or ALL three, numbered 0 to 3.
 */
namespace Vallerio.SpaceMaker
{
    public enum GizmoAxis
    {
        X_AXIS,
        Y_AXIS,
        Z_AXIS,
        ALL
    }
}
