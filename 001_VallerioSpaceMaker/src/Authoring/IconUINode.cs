/*
 * Transform-based asset node of type IconUI that always reports LoadType Dynamic.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class IconUINode : AssetNode
    {
        public override AssetType AssetType { get; } = AssetType.IconUI;
        public override LoadType LoadType { get; } = LoadType.Dynamic;
    }
}
