/*
 * Rect-based asset node that reports its asset type as Parallelogram.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class ParallelogramNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Parallelogram;
    }
}
