/*
 * Rect-based asset node that reports its asset type as CautionSymbol.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class CautionSymbolNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.CautionSymbol;
    }
}
