/*
 * Rect-based asset node that reports its asset type as LineArrow.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class LineArrowNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.LineArrow;
    }
}
