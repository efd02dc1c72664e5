/*
 * Abstract link between MaskableComponent and figure graphics. Build and Solve take a
 * FigureGraphics and only forward it to the maskable-graphic base, adding no state of their own.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Graphics;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class FigureComponent : MaskableComponent
    {        
        internal FigureComponent Build(FigureGraphics graphics)
        {
            base.Build(graphics);
            return this;
        }
        internal void Solve(FigureGraphics graphics)
        {
            base.Solve(graphics);
        }
    }
}
