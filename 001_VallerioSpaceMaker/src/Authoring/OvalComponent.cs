/*
 * Records an OvalGraphics' start and end angles on top of the border-figure state handled by
 * BorderFigureComponent. Build copies the two angles from a live graphic, and Solve writes them
 * back after the base state. Process obtains the graphic with TryGetOrAddComponent before solving.
 */
using System.Xml.Serialization;
using Vallerio.SpaceMaker.Graphics;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class OvalComponent : BorderFigureComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.Oval;

        public float startAngle;
        public float endAngle;

        public override void Process(GameObject gameObject)
        {
            var graphics = gameObject.TryGetOrAddComponent<OvalGraphics>();
            if (graphics)
            {
                Solve(graphics);
            }
        }
        internal OvalComponent Build(OvalGraphics graphics)
        {
            base.Build(graphics);

            startAngle = graphics.startAngle;
            endAngle   = graphics.endAngle;

            return this;
        }
        internal void Solve(OvalGraphics graphics)
        {
            base.Solve(graphics);

            graphics.startAngle = startAngle;
            graphics.endAngle   = endAngle;
        }
    }
}
