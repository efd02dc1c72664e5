/*
 * Rect-based asset node that reports its asset type as CheckSymbol.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class CheckSymbolNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.CheckSymbol;
    }
}
