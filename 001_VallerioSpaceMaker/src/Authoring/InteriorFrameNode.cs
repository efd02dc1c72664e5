/*
 * Transform-based asset node of type InteriorFrame that always reports LoadType Dynamic.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class InteriorFrameNode : AssetNode
    {
        public override AssetType AssetType { get; } = AssetType.InteriorFrame;
        public override LoadType LoadType { get; } = LoadType.Dynamic;
    }
}
