/*
 * Rect-based asset node of type RawImage that always reports LoadType Dynamic.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class RawImageNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.RawImage;
        public override LoadType LoadType { get; } = LoadType.Dynamic;
    }
}
