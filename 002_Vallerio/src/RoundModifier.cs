using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// The <see cref="RoundModifier"/> enables a modified shape.
/// </summary>
[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{
    /// <inheritdoc/>
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        // Half of the shorter side gives a pill or circle shape. For example, a 200 by 50 rect
        // gets radius 25 on every corner.
        var radius = Mathf.Min(imageRect.width, imageRect.height) * 0.5f;

        return new Vector4(radius, radius, radius, radius);
    }
}
