/*
 * Draws an ellipse or arc that fills the rect between startAngle and endAngle, with an optional
 * border ring. OnPopulateMesh clears the helper and builds an OvalStyle from the rect. It then
 * sets the fill offset (inOut.x) and the ring's outer offset (inOut.y) according to the border
 * mode. The border strip is drawn before the fill fan, so the fill is added after it in the mesh.
 */
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;

namespace Vallerio.SpaceMaker.Graphics
{
    public class OvalGraphics : BorderFigureGraphics
    {
        private const int detail = 72;
        /// <summary>
        /// Target angle of one segment, in degrees.
        /// </summary>
        private const float minAngle = 5f;

        [SerializeField]
        [Range(0f, 360f)]
        internal float startAngle = 0f;

        [SerializeField]
        [Range(0f, 360f)]
        internal float endAngle = 360f;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            FigureRect rect = MeasureRect();

            OvalStyle style;
            MeasurePrepare(rect, out style);

            // With no border, only the fill is drawn, at the rect's full radius.
            if (borderWidth <= 0)
            {
                MeasureStyle(rect, ref style);
                DrawFigure(vh, ref style, color);
                return;
            }

            switch (borderMode)
            {
                default:
                    // Centered mode: the fill shrinks by half the border width and the ring
                    // grows outward by the other half.
                    MeasureStyle(rect, ref style, borderWidth * -0.5f);
                    MeasureBorderStyle(rect, ref style, borderWidth * 0.5f);
                    break;
                // Outside: the fill keeps the full radius and the ring extends borderWidth beyond
                // it.
                case BorderMode.Outside:
                    MeasureStyle(rect, ref style);
                    MeasureBorderStyle(rect, ref style, borderWidth);
                    break;
                case BorderMode.Inside:
                    // Inside: the fill shrinks by the whole width, and the ring runs from that
                    // edge out to the rim.
                    MeasureStyle(rect, ref style, -borderWidth);
                    MeasureBorderStyle(rect, ref style);
                    break;
            }

            DrawBorderFigure(vh, ref style, BorderColor);
            DrawFigure(vh, ref style, color);
        }

        private void MeasurePrepare(
            FigureRect rect,
            out OvalStyle style)
        {
            // A 0–360 range gives 360/5 = 72 segments; a 0–102 range gives floor(20.4) = 20
            // segments, and deltaRadians spreads the exact span over them at 5.1° each. The radius
            // is half the rect size, so the oval touches the rect's edges.
            int unit = Mathf.FloorToInt((endAngle - startAngle) / minAngle);
            style = new OvalStyle
            {
                center = rect.center,
                radius = rect.size * 0.5f,
                unit = unit,
                startRadians = startAngle * Mathf.Deg2Rad,
                deltaRadians = (endAngle - startAngle) / unit * Mathf.Deg2Rad
            };
        }

        private void MeasureStyle(
            FigureRect rect,
            ref OvalStyle style,
            float borderWidth = 0)
        {
            // A border of 10 in Inside mode moves the fill edge 10 inward.
            style.inOut.x = borderWidth;
        }

        private void MeasureBorderStyle(
            FigureRect rect,
            ref OvalStyle style,
            float borderWidth = 0)
        {
            style.inOut.y = borderWidth;
        }

        private void DrawFigure(
            VertexHelper vh,
            ref OvalStyle style,
            Color color)
        {
            FillInside(vh, ref style, ref color);
        }

        private void DrawBorderFigure(
            VertexHelper vh,
            ref OvalStyle style,
            Color color)
        {
            FillEdge(vh, ref style, ref color);
        }
    }
}
