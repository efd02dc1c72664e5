/*
 * Rect-based asset node that reports its asset type as Button1.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class Button1Node : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Button1;
    }
}
