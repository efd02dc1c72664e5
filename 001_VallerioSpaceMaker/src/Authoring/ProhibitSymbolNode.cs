/*
 * Rect-based asset node that reports its asset type as ProhibitSymbol.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class ProhibitSymbolNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.ProhibitSymbol;
    }
}
