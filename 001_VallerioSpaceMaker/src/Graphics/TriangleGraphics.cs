/*
 * Draws a triangle as a UI mesh whose base is the bottom edge of the rect and whose apex sits on
 * the top edge at topVetexRatio of the width, with an optional border. A thumb object moved by the
 * user sets the ratio through ProcessTopVectexRatio, and each rebuild moves the thumb back to the
 * apex. With a border, each edge is offset by a width, and adjacent offset edges are intersected
 * to find the new corners. The border itself is three quads between the border corners and the
 * fill corners.
 */
using UnityEngine;
using Vallerio.SpaceMaker.Authoring;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace Vallerio.SpaceMaker.Graphics
{
    public class TriangleGraphics : BorderFigureGraphics
    {
        /// <summary>
        /// Fraction of the rect's width at which the apex sits: 0 puts it above the left-bottom
        /// corner, 1 above the right-bottom corner.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        internal float topVetexRatio = 0.5f;

        [SerializeField]
        private RatioPropertyControl topVetexRatioControl;

        /// <summary>
        /// Reads the thumb's centre relative to the parent, stores its horizontal place as a
        /// fraction of the rect width, then rebuilds. Example: a rect from x 0 to 200 with the
        /// thumb centre at 50 gives 0.25. The value is not clamped to 0..1 here.
        /// </summary>
        public void ProcessTopVectexRatio(GameObject thumbObject)
        {
            var position = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.parent, thumbObject.transform);
            var figureRect = MeasureRect();

            topVetexRatio = (position.center.x - figureRect.leftBottom.x) / (figureRect.rightTop.x - figureRect.leftBottom.x);

            SetVerticesDirty();
            SetMaterialDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            var rect = MeasureRect();
            var style = new TriangleStyle();

            MeasurePrepare(rect, out style);
            
            // The border mode decides which outline the fill and the border use. Outside keeps the
            // fill on the rect and pushes the border out by borderWidth, Inside pulls the fill in
            // and keeps the border on the rect, and any other mode splits the width half inside
            // and half outside.
            if (borderWidth > 0)
            {
                switch (borderMode)
                {
                    case BorderMode.Outside:
                        MeasureStyle(rect, ref style, 0f);
                        MeasureBorderStyle(rect, ref style, borderWidth);
                        break;
                
                    case BorderMode.Inside:
                        MeasureStyle(rect, ref style, -borderWidth);
                        MeasureBorderStyle(rect, ref style, 0f);
                        break;

                    default:
                        MeasureStyle(rect, ref style, borderWidth * -0.5f);
                        MeasureBorderStyle(rect, ref style, borderWidth * 0.5f);
                        break;
                }

                // The border is added before the fill, so the fill's triangle follows it in the
                // vertex stream.
                DrawBorderFigure(vh, ref style, BorderColor);
                DrawFigure(vh, ref style, color);
            }
            else
            {
                MeasureStyle(rect, ref style);
                DrawFigure(vh, ref style, color);
            }

            UpdateTopVetexRatio(rect);
        }

        private void UpdateTopVetexRatio(FigureRect rect)
        {
            // Moves the thumb to the apex on each rebuild so it follows size changes; skipped when
            // no control is set.
            topVetexRatioControl?.UpdateThumbAnchorPosition(new Vector2(rect.leftBottom.x + rect.size.x * topVetexRatio, rect.rightTop.y));
        }

        private void MeasurePrepare(FigureRect rect, out TriangleStyle style)
        {
            style = new TriangleStyle();
            // Apex: the left edge plus width times ratio, on the top edge; for left 0, width 200
            // and ratio 0.5 it lands at x = 100.
            style.adjustTop = new Vector2(rect.leftBottom.x + rect.size.x * topVetexRatio, rect.rightTop.y);
        }

        /// <summary>
        /// Builds offset lines for the three edges. Each edge gets a direction along it and a pivot
        /// borderWidth along that direction from a corner; Rotate with that pivot and the inherited
        /// perpendicular or inversePerpendicular gives the first point of the offset line. For the
        /// side edges, FindVectorForY gives a second point at the top's y. Directions are reversed
        /// when exactly one side of the rect is negative.
        /// </summary>
        private void MeasurePosition(FigureRect rect, ref TriangleStyle style, float borderWidth, out Vector2 lb, out Vector2 lt, out Vector2 rb, out Vector2 rt, out Vector2 bl, out Vector2 br)
        {
            var borderLBDir = (rect.size.x * rect.size.y) < 0f ? (rect.leftBottom - style.adjustTop).normalized : (style.adjustTop - rect.leftBottom).normalized;
            var borderLBPivot = rect.leftBottom + (borderLBDir * borderWidth);
            lb = rect.leftBottom.Rotate(borderLBPivot, inversePerpendicular);
            lt = lb.FindVectorForY(borderLBDir, rect.leftTop.y);

            var borderRBDir = (rect.size.x * rect.size.y) < 0f ? (rect.rightBottom - style.adjustTop).normalized : (style.adjustTop - rect.rightBottom).normalized;
            var borderRBPivot = rect.rightBottom + (borderRBDir * borderWidth);
            rb = rect.rightBottom.Rotate(borderRBPivot, perpendicular);
            rt = rb.FindVectorForY(borderRBDir, rect.leftTop.y);

            // The bottom edge's two points come from pivots at both bottom corners, so bl and br
            // alone define its offset line.
            var borderBDir = (rect.size.x * rect.size.y) < 0f ? (rect.leftBottom - rect.rightBottom).normalized : (rect.rightBottom - rect.leftBottom).normalized;
            var borderBLPivot = rect.leftBottom + (borderBDir * borderWidth);
            bl = rect.leftBottom.Rotate(borderBLPivot, perpendicular);

            var borderBRPivot = rect.rightBottom + (borderBDir * borderWidth);
            br = rect.rightBottom.Rotate(borderBRPivot, perpendicular);
        }

        /// <summary>
        /// A width of zero uses the rect's corners and the apex as they are. Otherwise each new
        /// corner is where two adjacent offset edges meet: left with bottom, left with right for
        /// the apex, and right with bottom.
        /// </summary>
        private void MeasureStyle(FigureRect rect, ref TriangleStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomPos = rect.leftBottom;
                style.topPos = style.adjustTop;
                style.rightBottomPos = rect.rightBottom;
                return;
            }

            MeasurePosition(rect, ref style, borderWidth, out var lbStart, out var lbEnd, out var rbStart, out var rbEnd, out var blEnd, out var brEnd);
            Vector2Ex.IntersectPoint(ref style.leftBottomPos, lbStart, lbEnd, blEnd, brEnd);
            Vector2Ex.IntersectPoint(ref style.topPos, lbStart, lbEnd, rbStart, rbEnd);
            Vector2Ex.IntersectPoint(ref style.rightBottomPos, rbStart, rbEnd, blEnd, brEnd);
        }

        /// <summary>
        /// Same as MeasureStyle, but writes the border's corners, which DrawBorderFigure pairs with
        /// the fill corners.
        /// </summary>
        private void MeasureBorderStyle(FigureRect rect, ref TriangleStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomBorderPos = rect.leftBottom;
                style.topBorderPos = style.adjustTop;
                style.rightBottomBorderPos = rect.rightBottom;
                return;
            }

            MeasurePosition(rect, ref style, borderWidth, out var lbStart, out var lbEnd, out var rbStart, out var rbEnd, out var blEnd, out var brEnd);
            Vector2Ex.IntersectPoint(ref style.leftBottomBorderPos, lbStart, lbEnd, blEnd, brEnd);
            Vector2Ex.IntersectPoint(ref style.topBorderPos, lbStart, lbEnd, rbStart, rbEnd);
            Vector2Ex.IntersectPoint(ref style.rightBottomBorderPos, rbStart, rbEnd, blEnd, brEnd);
        }

        private void DrawFigure(VertexHelper vh, ref TriangleStyle style, Color color)
        {
            AddTriangle(vh, style.leftBottomPos, style.topPos, style.rightBottomPos, color);
        }

        /// <summary>
        /// Three quads fill the band between border and fill: along the left edge, along the right
        /// edge and along the bottom.
        /// </summary>
        private void DrawBorderFigure(VertexHelper vh, ref TriangleStyle style, Color color)
        {
            AddQuad(vh, style.leftBottomBorderPos, style.topBorderPos, style.topPos, style.leftBottomPos, color);
            AddQuad(vh, style.rightBottomBorderPos, style.topBorderPos, style.topPos, style.rightBottomPos, color);
            AddQuad(vh, style.leftBottomBorderPos, style.leftBottomPos, style.rightBottomPos, style.rightBottomBorderPos, color);
        }
    }
}
