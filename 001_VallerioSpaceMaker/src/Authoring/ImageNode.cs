/*
 * Rect-based asset node that reports its asset type as Image.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class ImageNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Image;
    }
}
