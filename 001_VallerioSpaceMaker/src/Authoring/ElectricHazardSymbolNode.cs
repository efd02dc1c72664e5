/*
 * Rect-based asset node that reports its asset type as ElectricHazardSymbol.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class ElectricHazardSymbolNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.ElectricHazardSymbol;
    }
}
