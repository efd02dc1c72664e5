using System.Xml.Serialization;

namespace Vallerio.SpaceMaker.Authoring
{

    /// <summary>
    /// Node with plain transform data; both accessors expose the same instance.
    /// </summary>
    public class TransformNode : Node
    {
        public override Transform Transform => transform;

        public Transform transform = new Transform();
    }
}
