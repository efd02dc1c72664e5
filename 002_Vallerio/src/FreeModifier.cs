/*
 * Supplies four independent corner radii to a procedural image and returns them unchanged whatever
 * the rect size.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// The <see cref="FreeModifier"/> enables a modified shape.
/// </summary>
[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier
{
    [SerializeField]
    private Vector4 radius;

    public Vector4 Radius
    {
        get { return this.radius; }
        set
        {
            this.radius = value;
            // Marking the vertices dirty makes the image rebuild its mesh with the new radii.
            this._Graphic.SetVerticesDirty();
        }
    }

    /// <inheritdoc/>
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        return this.radius;
    }

    protected void OnValidate()
    {
        // This clamp runs in the editor. A negative entry such as -4 becomes 0, so no corner gets
        // a negative radius.
        this.radius.x = Mathf.Max(0, this.radius.x);
        this.radius.y = Mathf.Max(0, this.radius.y);
        this.radius.z = Mathf.Max(0, this.radius.z);
        this.radius.w = Mathf.Max(0, this.radius.w);
    }
}
