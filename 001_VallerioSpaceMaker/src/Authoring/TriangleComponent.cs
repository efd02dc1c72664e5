/*
 * Saves and restores a triangle graphic's top vertex ratio on top of the shared border figure
 * settings. Build copies the values from a TriangleGraphics and Solve writes them back, each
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
    public class TriangleComponent : BorderFigureComponent
    {
        public float topVetexRatio;

        public override ComponentType ComponentType { get; } = ComponentType.Triangle;

        public override void Process(GameObject gameObject)
        {
            var triangleGraphics = gameObject.TryGetOrAddComponent<TriangleGraphics>();

            if (triangleGraphics)
            {
                Solve(triangleGraphics);
            }
        }

        internal TriangleComponent Build(TriangleGraphics graphics)
        {
            base.Build(graphics);

            topVetexRatio = graphics.topVetexRatio;
            return this;
        }

        internal void Solve(TriangleGraphics graphics)
        {
            base.Solve(graphics);

            graphics.topVetexRatio = topVetexRatio;
        }
        
    }
}
