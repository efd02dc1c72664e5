/*
 * Builds the UI mesh for an axis-aligned rectangle covering the measured rect, with an optional
 * border inside, outside or across its edge. Each rebuild runs MeasureRect, starts an empty style,
 * sets fill and border corners according to borderMode, and for a positive borderWidth adds border
 * strips before the fill. Corners are offset straight along each axis by the border width rather
 * than found by line intersection.
 */
using Vallerio.SpaceMaker.Authoring;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Graphics
{
    public class SquareGraphics : BorderFigureGraphics
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var rect = MeasureRect();
            MeasurePrepare(rect, out var style);
            if (borderWidth > 0)
            {
                // Outside keeps the fill on the rect and pushes the border out by borderWidth;
                // Inside pulls the fill in and ends the border on the rect; any other mode gives
                // half the width to each.
                switch (borderMode)
                {
                    case BorderMode.Outside:
                        MeasureStyle(rect, ref style);
                        MeasureBorderStyle(rect, ref style, borderWidth);
                        break;
                    case BorderMode.Inside:
                        MeasureStyle(rect, ref style, -borderWidth);
                        MeasureBorderStyle(rect, ref style);
                        break;
                    default:
                        MeasureStyle(rect, ref style, -(0.5f * borderWidth));
                        MeasureBorderStyle(rect, ref style, (0.5f * borderWidth));
                        break;
                }

                DrawBorderFigure(vh, ref style, borderColor);
                DrawFigure(vh, ref style, color);
            }
            else
            {
                // With no positive border width the fill sits exactly on the rect and no border is
                // drawn.
                MeasureStyle(rect, ref style);

                DrawFigure(vh, ref style, color);
            }
        }

        private void MeasurePrepare(FigureRect rect, out SquareStyle style)
        {
            // A rectangle needs no precomputed corners, so the style starts empty.
            style = new SquareStyle();
        }

        private void MeasureStyle(FigureRect rect, ref SquareStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomPos = rect.leftBottom;
                style.rightBottomPos = rect.rightBottom;
                style.leftTopPos = rect.leftTop;
                style.rightTopPos = rect.rightTop;
                return;
            }

            // The sign of each size component makes a positive width grow the box outward even
            // when the rect is mirrored; Mathf.Sign returns 1 for a zero size. Example: leftBottom
            // (0,0), rightTop (100,50) and width -4 give fill corners (4,4) and (96,46).
            var sign = new Vector2(Mathf.Sign(rect.size.x), Mathf.Sign(rect.size.y));
            style.leftBottomPos = rect.leftBottom + (sign * -borderWidth);
            style.rightTopPos = rect.rightTop + (sign * borderWidth);
            // The remaining corners are built from the two moved ones, which keeps the box
            // axis-aligned.
            style.rightBottomPos = new Vector2(style.rightTopPos.x, style.leftBottomPos.y);
            style.leftTopPos = new Vector2(style.leftBottomPos.x, style.rightTopPos.y);
        }

        private void MeasureBorderStyle(FigureRect rect, ref SquareStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomBorderPos = rect.leftBottom;
                style.rightBottomBorderPos = rect.rightBottom;
                style.leftTopBorderPos = rect.leftTop;
                style.rightTopBorderPos = rect.rightTop;
                return;
            }

            // Same offset as MeasureStyle, applied to the outer border corners.
            var sign = new Vector2(Mathf.Sign(rect.size.x), Mathf.Sign(rect.size.y));
            style.leftBottomBorderPos = rect.leftBottom + (sign * -borderWidth);
            style.rightTopBorderPos = rect.rightTop + (sign * borderWidth);
            style.rightBottomBorderPos = new Vector2(style.rightTopBorderPos.x, style.leftBottomBorderPos.y);
            style.leftTopBorderPos = new Vector2(style.leftBottomBorderPos.x, style.rightTopBorderPos.y);
        }

        private void DrawFigure(VertexHelper vh, ref SquareStyle style, Color color)
        {
            // Only leftBottomPos and rightTopPos are passed; the other two fill corners are not
            // used here.
            AddRect(vh, ref style.leftBottomPos, ref style.rightTopPos, ref color);
        }

        private void DrawBorderFigure(VertexHelper vh, ref SquareStyle style, Color color)
        {
            // Left, right, top and bottom strips, each joining two outer corners to the matching
            // fill corners; neighbouring strips meet along the diagonal from an outer corner to
            // its fill corner, e.g. left and top share the edge from leftTopBorderPos to
            // leftTopPos.
            AddQuad(vh, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.leftTopPos, ref style.leftBottomPos, ref color);
            AddQuad(vh, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.rightBottomPos, ref color);

            AddQuad(vh, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.leftTopPos, ref color);
            AddQuad(vh, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.rightBottomPos, ref style.leftBottomPos, ref color);
        }

        /// <summary>
        /// Fill corners, then outer border corners; MeasureStyle and MeasureBorderStyle set them on
        /// each rebuild.
        /// </summary>
        public struct SquareStyle
        {
            public Vector2 leftBottomPos;
            public Vector2 rightBottomPos;
            public Vector2 leftTopPos;
            public Vector2 rightTopPos;

            public Vector2 leftBottomBorderPos;
            public Vector2 rightBottomBorderPos;
            public Vector2 leftTopBorderPos;
            public Vector2 rightTopBorderPos;
        }
    }
}
