/*
 * Rounds only the two corners along one chosen edge of a procedural image, using a single radius,
 * and leaves the other two corners square.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// <summary>
///  The <see cref="OnlyOneEdgeModifier"/> enables a modified shape.
/// </summary>
[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier
{
    public enum ProceduralImageEdge
    {
        Top,
        Bottom,
        Left,
        Right
    }

    [SerializeField]
    private float radius;
    public float Radius
    {
        get { return this.radius; }
        set
        {
            this.radius = value;
            this._Graphic.SetVerticesDirty();
        }
    }

    [SerializeField]
    private ProceduralImageEdge side;
    public ProceduralImageEdge Side
    {
        get { return this.side; }
        set
        {
            this.side = value;
        }
    }

    /// <inheritdoc/>
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        // The components go round the corners in order, so neighbouring edges share one: Top and
        // Right share y, and Bottom and Left share w. With radius 8 and side Right, the result is
        // (0, 8, 8, 0).
        switch (this.side)
        {
            case ProceduralImageEdge.Top:
                return new Vector4(this.radius, this.radius, 0, 0);
            case ProceduralImageEdge.Right:
                return new Vector4(0, this.radius, this.radius, 0);
            case ProceduralImageEdge.Bottom:
                return new Vector4(0, 0, this.radius, this.radius);
            case ProceduralImageEdge.Left:
                return new Vector4(this.radius, 0, 0, this.radius);
            // An undefined edge value gives all zeros, which is a plain rectangle.
            default:
                return new Vector4(0, 0, 0, 0);
        }
    }
}
