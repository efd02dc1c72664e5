/*
 * Gives all four corners of a procedural image the same fixed radius, ignoring the rect size. The
 * setter marks the vertices dirty so the mesh rebuilds.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// The <see cref="UniformModifier"/> enables a modified shape.
/// </summary>
[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier
{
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

    /// <inheritdoc/>
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        var radius = this.radius;
        return new Vector4(radius, radius, radius, radius);
    }
}
