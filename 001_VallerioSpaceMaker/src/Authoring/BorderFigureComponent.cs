/*
 * Abstract layer for figures with a border: Build and Solve first delegate to FigureComponent,
 * then copy border width, mode and colour between the fields and a BorderFigureGraphics in
 * matching order.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class BorderFigureComponent : FigureComponent
    {
        public float borderWidth;
        public BorderMode borderMode;
        public Color borderColor;

        internal BorderFigureComponent Build(Graphics.BorderFigureGraphics graphics)
        {
            base.Build(graphics);

            borderWidth = graphics.BorderWidth;
            borderMode = graphics.borderMode;
            borderColor = graphics.BorderColor;

            return this;
        }

        internal void Solve(Graphics.BorderFigureGraphics graphics)
        {
            base.Solve(graphics);

            graphics.BorderWidth = borderWidth;
            graphics.borderMode = borderMode;
            graphics.BorderColor = borderColor;
        }
    }
}
