/*
 * Copies eight LayoutElement settings into a serializable record and back: the ignore flag, the
 * minimum, preferred and flexible sizes, and the layout priority. Build reads them from a live
 * element after the base records its instance ID, and Solve assigns them after the base keeps the
 * element as refObject. Process obtains the element with TryGetOrAddComponent and solves only when
 * it gets a live object.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class LayoutElementComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.LayoutElement;

        public bool         ignoreLayout;
        public float        minWidth;
        public float        minHeight;
        public float        preferredWidth;
        public float        preferredHeight;
        public float        flexibleWidth;
        public float        flexibleHeight;
        public int          layoutPriority;

        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<LayoutElement>();
            if (component)
            {
                Solve(component);
            }
        }
        internal LayoutElementComponent Build(LayoutElement layoutElement)
        {
            base.Build(layoutElement);

            ignoreLayout    = layoutElement.ignoreLayout;
            minWidth        = layoutElement.minWidth;
            minHeight       = layoutElement.minHeight;
            preferredWidth  = layoutElement.preferredWidth;
            preferredHeight = layoutElement.preferredHeight;
            flexibleWidth   = layoutElement.flexibleWidth;
            flexibleHeight  = layoutElement.flexibleHeight;
            layoutPriority  = layoutElement.layoutPriority;

            return this;
        }
        internal void Solve(LayoutElement layoutElement)
        {
            base.Solve(layoutElement);

            // Build and Solve list the same fields in the same order. A field added to one must be
            // added to the other, or it will not round-trip.
            layoutElement.ignoreLayout      = ignoreLayout;
            layoutElement.minWidth          = minWidth; 
            layoutElement.minHeight         = minHeight;
            layoutElement.preferredWidth    = preferredWidth;
            layoutElement.preferredHeight   = preferredHeight;
            layoutElement.flexibleWidth     = flexibleWidth;
            layoutElement.flexibleHeight    = flexibleHeight;
            layoutElement.layoutPriority    = layoutPriority;
        }
    }
}
