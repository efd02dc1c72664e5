using System.Xml.Serialization;

namespace Vallerio.SpaceMaker.Authoring
{

    /// <summary>
    /// Node with plain transform data; both accessors expose the same instance.
    /// </summary>
    public class TransformNode : Node
    {
        public override Transform Transform => transform;

        // A placed 3D model's node loads its prefab, as the dynamic asset nodes do (its model's children are not saved).
        public override LoadType LoadType => Components.Exists(c => c.ComponentType == ComponentType.PlacedAsset) ? LoadType.Dynamic : LoadType.Static;

        public Transform transform = new Transform();
    }
}
