/*
 * Records and restores a CanvasRenderer's cullTransparentMesh flag. Build reads it from a live
 * renderer, Solve writes it back, and Process fetches the renderer through TryGetOrAddComponent
 * before solving.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CanvasRendererComponent : Component
    {
        public override ComponentType ComponentType { get; } = ComponentType.CanvasRenderer;

        public bool         cullTransparentMesh;


        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<CanvasRenderer>();
            if (component != null)
            {
                Solve(component);
            }
        }
        internal CanvasRendererComponent Build(CanvasRenderer canvasRenderer)
        {
            base.Build(canvasRenderer);

            cullTransparentMesh = canvasRenderer.cullTransparentMesh;

            return this;
        }
        internal void Solve(CanvasRenderer canvasRenderer)
        {
            // base.Solve stores the renderer as refObject before the flag is applied.
            base.Solve(canvasRenderer);

            canvasRenderer.cullTransparentMesh = this.cullTransparentMesh;
        }
    }
}
