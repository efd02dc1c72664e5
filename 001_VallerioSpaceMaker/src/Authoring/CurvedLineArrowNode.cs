/*
 * Rect-based asset node that reports its asset type as CurvedLineArrow.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class CurvedLineArrowNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.CurvedLineArrow;
    }
}
