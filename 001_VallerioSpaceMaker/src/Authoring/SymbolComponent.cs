/*
 * Handles SymbolGraphics, which the calls here pass wherever an SVGImage is expected. Build and
 * Solve forward to the SVGImageComponent versions, so a symbol is saved and restored through the
 * same preserveAspect and exporter URL path, and Process adds or reuses a SymbolGraphics first.
 */
using Vallerio.SpaceMaker.Graphics;
using Unity.VectorGraphics;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SymbolComponent : SVGImageComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.Symbol;

        public override void Process(GameObject gameObject)
        {
            var graphics = gameObject.TryGetOrAddComponent<SymbolGraphics>();
            if (graphics)
            {
                Solve(graphics);
            }
        }
        
        internal SymbolComponent Build(SymbolGraphics graphics)
        {
            base.Build(graphics);
            
            return this;
        }

        internal void Solve(SymbolGraphics graphics)
        {
            base.Solve(graphics);
        }
    }
}
