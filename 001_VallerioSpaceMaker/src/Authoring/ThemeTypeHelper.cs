/*
 * Enums for four-way direction, border placement (outside, inside, boundary) and anchor marker
 * shape.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public enum Direction
    {
        up,
        bottom,
        right,
        left
    }

    public enum BorderMode
    {
        Outside,
        Inside,
        Boundary
    }

    public enum AnchorShape
    {   
        Circle,
        Triangle
    }
}
