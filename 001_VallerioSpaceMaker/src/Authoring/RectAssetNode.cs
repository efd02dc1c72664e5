/*
 * Abstract rect-based node that reports NodeType Asset; each subclass overrides AssetType to name
 * its kind.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class RectAssetNode : RectTransformNode
    {
        public override NodeType NodeType { get; } = NodeType.Asset;
        public virtual AssetType AssetType { get; }
    }
}
