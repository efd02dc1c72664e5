/*
 * Records a GraphicRaycaster's ignoreReversedGraphics, blockingObjects and blockingMask. Build
 * reads the three settings after the base records the instance ID, and Solve writes them back
 * after the base stores the raycaster as refObject. Process fetches the raycaster with
 * TryGetOrAddComponent and calls Solve only when it yields a live object.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class GraphicRaycasterComponent : Component
    {
        public override ComponentType ComponentType { get; } = ComponentType.GraphicsRaycaster;

        public bool         ignoreReversedGraphics;
        public GraphicRaycaster.BlockingObjects blockingObjects;
        public LayerMask    blockingMask;
        public AdditionalCanvasShaderChannels additionalShaderChannels;

        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<GraphicRaycaster>();
            if (component)
            {
                Solve(component);
            }
        }
        internal GraphicRaycasterComponent Build(GraphicRaycaster graphicRaycaster)
        {
            base.Build(graphicRaycaster);

            ignoreReversedGraphics      = graphicRaycaster.ignoreReversedGraphics;
            blockingObjects             = graphicRaycaster.blockingObjects;
            // blockingMask is a LayerMask, so the whole layer bit mask is copied as one value.
            blockingMask                = graphicRaycaster.blockingMask;            

            return this;
        }
        internal void Solve(GraphicRaycaster graphicRaycaster)
        {
            base.Solve(graphicRaycaster);
            
            graphicRaycaster.ignoreReversedGraphics     = ignoreReversedGraphics;
            graphicRaycaster.blockingObjects            = blockingObjects;
            graphicRaycaster.blockingMask               = blockingMask;              
        }
    }
}
