/*
 * Transform-based asset node of type IconArrow that always reports LoadType Dynamic.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class IconArrowNode : AssetNode
    {
        public override AssetType AssetType { get; } = AssetType.IconArrow;
        public override LoadType LoadType { get; } = LoadType.Dynamic;
    }
}
