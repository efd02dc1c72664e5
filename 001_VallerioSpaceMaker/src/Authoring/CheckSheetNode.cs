/*
 * Rect-based asset node that reports its asset type as CheckSheet.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class CheckSheetNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.CheckSheet;
    }
}
