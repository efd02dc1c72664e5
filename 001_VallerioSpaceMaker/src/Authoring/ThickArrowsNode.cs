/*
 * Rect-based asset node that reports its asset type as ThickArrows.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class ThickArrowsNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.ThickArrows;
    }
}
