/*
 * Records a ParallelogramGraphics' topVetexRatio on top of the border-figure state handled by
 * BorderFigureComponent. Build reads the ratio from a live graphic, and Solve applies the base
 * state first and then the ratio. Process fetches the graphic with TryGetOrAddComponent and solves
 * only when it yields one.
 */
using System.Xml.Serialization;
using Vallerio.SpaceMaker.Graphics;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ParallelogramComponent : BorderFigureComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.Parallelogram;

        public float topVetexRatio;

        public override void Process(GameObject gameObject)
        {
            var graphics = gameObject.TryGetOrAddComponent<ParallelogramGraphics>();
            if (graphics)
            {
                Solve(graphics);
            }
        }
        internal ParallelogramComponent Build(ParallelogramGraphics graphics)
        {
            base.Build(graphics);

            topVetexRatio = graphics.topVetexRatio;

            return this;
        }
        internal void Solve(ParallelogramGraphics graphics)
        {
            base.Solve(graphics);

            graphics.topVetexRatio = topVetexRatio;
        }
    }
}
