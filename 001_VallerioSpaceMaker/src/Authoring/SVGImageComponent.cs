/*
 * Saves and restores an SVGImage: its preserveAspect flag plus an image URL produced by an
 * SVGImageExporter on the same GameObject. Build asks the exporter for the URL and leaves it null
 * when there is no exporter. Solve adds or reuses an exporter and passes it the URL, but skips
 * that step when the URL is null or empty.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using Unity.VectorGraphics;
using UnityEngine;
using File = System.IO.File;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SVGImageComponent : MaskableComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.SVGImage;

        public bool preserveAspect;
        public string imageUrl;

        public override void Process(GameObject gameObject)
        {
            var svgImage = gameObject.TryGetOrAddComponent<SVGImage>();
            if (svgImage)
            {
                Solve(svgImage);
            }
        }

        internal SVGImageComponent Build(SVGImage image)
        {
            base.Build(image);
            
            // Calls the private overload, which sets imageUrl from the exporter's Build result.
            Build(image.GetComponent<SVGImageExporter>());
            preserveAspect = image.preserveAspect;
            
            return this;
        }

        internal void Solve(SVGImage image)
        {
            base.Solve(image);
            // The exporter is added when missing, even if imageUrl later turns out to be empty.
            Solve(image, image.gameObject.TryGetOrAddComponent<SVGImageExporter>());
        }
        
        private void Build(SVGImageExporter imageExporter)
        {
            imageUrl = imageExporter ? imageExporter.Build() : null;
        }

        private void Solve(SVGImage image, SVGImageExporter imageImporter)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                return;
            }

            imageImporter.Solve(image, imageUrl);
        }
    }
}
