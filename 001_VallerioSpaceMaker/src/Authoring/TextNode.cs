/*
 * Rect-based asset node that reports its asset type as Text.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class TextNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Text;
    }
}
