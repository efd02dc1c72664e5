/*
 * Rect-based asset node that reports its asset type as Anchor.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class AnchorNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Anchor;
    }
}
