/*
 * Saves and restores a ThickArrowsGraphics. On top of the BorderFigureComponent state it copies
 * arrowRatio and thicknessRatio. Process adds or reuses a ThickArrowsGraphics, and Solve then
 * writes the base state followed by both ratios.
 */
using Vallerio.SpaceMaker.Graphics;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ThickArrowsComponent : BorderFigureComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.ThickArrows;

        /// <summary>
        /// Both ratios are copied as they are in each direction, with no range check in this class.
        /// </summary>
        public float arrowRatio;
        public float thicknessRatio;
        
        public override void Process(GameObject gameObject)
        {
            var graphics = gameObject.TryGetOrAddComponent<ThickArrowsGraphics>();
            if (graphics)
            {
                Solve(graphics);
            }
        }
        
        internal ThickArrowsComponent Build(ThickArrowsGraphics graphics)
        {
            base.Build(graphics);
            
            arrowRatio = graphics.arrowRatio;
            thicknessRatio = graphics.thicknessRatio;
            
            return this;
        }

        internal void Solve(ThickArrowsGraphics graphics)
        {
            base.Solve(graphics);
            
            graphics.arrowRatio = arrowRatio;
            graphics.thicknessRatio = thicknessRatio;
        }
    }
}
