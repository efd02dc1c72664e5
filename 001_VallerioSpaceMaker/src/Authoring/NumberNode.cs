/*
 * Rect-based asset node that reports its asset type as Number.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class NumberNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Number;
    }
}
