/*
 * Transform-based node whose NodeType getter has no initializer, so it returns the enum default.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public class RootSceneNode : TransformNode
    {
        public override NodeType NodeType { get; }
    }
}
