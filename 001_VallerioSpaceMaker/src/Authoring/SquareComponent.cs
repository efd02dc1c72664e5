/*
 * Maps a SquareGraphics to and from its saved form. It adds no fields of its own, so Build and
 * Solve only forward to the BorderFigureComponent versions, and Process adds or reuses a
 * SquareGraphics before applying them.
 */
using Vallerio.SpaceMaker.Graphics;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SquareComponent : BorderFigureComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.Square;

        public override void Process(GameObject gameObject)
        {
            var graphics = gameObject.TryGetOrAddComponent<SquareGraphics>();
            if (graphics)
            {
                Solve(graphics);
            }
        }
        
        internal SquareComponent Build(SquareGraphics graphics)
        {
            base.Build(graphics);
            
            return this;
        }

        internal void Solve(SquareGraphics graphics)
        {
            base.Solve(graphics);
        }
    }
}
