/*
 * Rect-based asset node that reports its asset type as Trapezoid.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class TrapezoidNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Trapezoid;
    }
}
