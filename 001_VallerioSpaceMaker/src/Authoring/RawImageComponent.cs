/*
 * Adds a RawImage's uvRect to the maskable-graphic state recorded by MaskableComponent. Build
 * copies the rectangle from a live RawImage, and Solve writes it back after the base settings.
 * Process obtains the RawImage through TryGetOrAddComponent.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class RawImageComponent : MaskableComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.RawImage;

        public Rect         uvRect;
        
        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<RawImage>();
            if (component)
            {
                Solve(component);
            }
        }
        internal RawImageComponent Build(RawImage rawImage)
        {
            base.Build(rawImage);

            uvRect = rawImage.uvRect;

            return this;
        }
        internal void Solve(RawImage rawImage)
        {
            base.Solve(rawImage);

            rawImage.uvRect = uvRect;
        }
    }
}
