/*
 * Saves and restores a trapezoid graphic's top vertex ratio on top of the shared border figure
 * settings. Build copies the values from a TrapezoidGraphics and Solve writes them back, each
 * handling the base fields first. Process gets the graphics through TryGetOrAddComponent and
 * applies the values only when that call yields a live component.
 */
using System.Xml.Serialization;
using VallerioUtils;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Vallerio.SpaceMaker.Graphics;

namespace Vallerio.SpaceMaker.Authoring
{
    public class TrapezoidComponent : BorderFigureComponent
    {
        public float topVetexRatio;

        public override ComponentType ComponentType { get; } = ComponentType.Trapezoid;

        public override void Process(GameObject gameObject)
        {
            var triangleGraphics = gameObject.TryGetOrAddComponent<TrapezoidGraphics>();

            if (triangleGraphics)
            {
                Solve(triangleGraphics);
            }
        }

        internal TrapezoidComponent Build(TrapezoidGraphics graphics)
        {
            base.Build(graphics);

            topVetexRatio = graphics.topVetexRatio;
            return this;
        }

        internal void Solve(TrapezoidGraphics graphics)
        {
            base.Solve(graphics);

            graphics.topVetexRatio = topVetexRatio;
        }
        
    }
}
