/*
 * Rect-based asset node that reports its asset type as Button2.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class Button2Node : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Button2;
    }
}
