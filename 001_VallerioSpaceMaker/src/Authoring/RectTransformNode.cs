/*
 * Node whose data is a RectTransform. Transform and RectTransform both return the same
 * rectTransform field, so Node takes its rect branch for it.
 */
using System.Xml.Serialization;

namespace Vallerio.SpaceMaker.Authoring
{

    public class RectTransformNode : Node
    {
        public override Transform Transform => rectTransform;
        
        public RectTransform RectTransform => rectTransform;

        public RectTransform rectTransform = new RectTransform();
    }
}
