/*
 * Builds the UI mesh for a parallelogram whose top-left and bottom-right corners slide inward
 * along x by topVetexRatio times the rect width, with an optional border, and keeps a draggable
 * thumb in step with that ratio. Each rebuild runs MeasureRect, then MeasurePrepare for the
 * slanted corners, then MeasureStyle and MeasureBorderStyle for fill and outer border corners
 * according to borderMode, and, for a positive borderWidth, adds border strips before the fill.
 * ProcessTopVectexRatio turns a thumb position back into the ratio and marks the graphic dirty,
 * and every rebuild ends by moving the thumb to match the ratio.
 */
using Vallerio.SpaceMaker.Authoring;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Graphics
{
    public class ParallelogramGraphics : BorderFigureGraphics
    {
        /// <summary>
        /// Share of the rect width by which the top-left corner moves right and the bottom-right
        /// corner moves left; 0 leaves a plain rectangle, 0.5 moves each corner by half the width.
        /// </summary>
        [SerializeField, Range(0, 0.5f)]
        internal float topVetexRatio = 0.5f;

        /// <summary>
        /// Optional; when unset, UpdateTopVetexRatio does nothing.
        /// </summary>
        [SerializeField]
        private RatioPropertyControl topVetexRatioControl;

        /// <summary>
        /// Thumb bounds are taken relative to this graphic's parent. Marking vertices and material
        /// dirty makes OnPopulateMesh run again, which redraws the shape and places the thumb from
        /// the new ratio.
        /// </summary>
        public void ProcessTopVectexRatio(GameObject thumbObject)
        {
            var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.parent, thumbObject.transform);
            var rect = MeasureRect();

            // The thumb's centre is turned into a fraction of the rect width, less the quarter-width
            // thumb offset. Example: rect x from 0 to 200 with the thumb at 150 gives 0.5. The result
            // is clamped to the 0–0.5 range of the inspector field.
            topVetexRatio = Mathf.Clamp((bounds.center.x - rect.leftBottom.x) / (rect.rightTop.x - rect.leftBottom.x) - 0.25f, 0f, 0.5f);

            SetVerticesDirty();
            SetMaterialDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var rect = MeasureRect();
            MeasurePrepare(rect, out var style);
            if (borderWidth > 0)
            {
                // Negative widths move edges inward. Outside keeps the fill on the outline and
                // ends the border borderWidth beyond it; Inside pulls the fill in by borderWidth
                // and ends the border on the outline; any other mode splits the width, e.g. width
                // 4 gives -2 for the fill and +2 for the border.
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

                // The border strips are added before the fill, so the fill's triangles come later
                // in the mesh.
                DrawBorderFigure(vh, ref style, BorderColor);
                DrawFigure(vh, ref style, color);
            }
            else
            {
                MeasureStyle(rect, ref style);

                DrawFigure(vh, ref style, color);
            }

            // Runs on every rebuild, so the thumb follows any change of ratio.
            UpdateTopVetexRatio(rect);
        }

        private void UpdateTopVetexRatio(FigureRect rect)
        {
            // Reverse of the mapping in ProcessTopVectexRatio, at the rect's top. Example: left 0,
            // width 200, ratio 0.5 gives x = 150, which ProcessTopVectexRatio turns back into 0.5.
            topVetexRatioControl?.UpdateThumbAnchorPosition(new Vector2(rect.leftBottom.x + (rect.size.x) * (topVetexRatio + 0.25f), rect.rightTop.y));
        }

        private void MeasurePrepare(FigureRect rect, out ParallelogramStyle style)
        {
            // Example: rect x from 0 to 200 and ratio 0.25 give adjust 50, so top-left moves from
            // x 0 to 50 and bottom-right from x 200 to 150; the other two corners stay on the
            // rect. A negative width makes adjust negative and reverses the shift.
            var adjust = rect.size.x * topVetexRatio;

            style = new ParallelogramStyle()
            {
                adjustRightBottom = new Vector2(rect.rightBottom.x - adjust, rect.rightBottom.y),
                adjustLeftTop = new Vector2(rect.leftTop.x + adjust, rect.leftTop.y),
            };
        }

        /// <summary>
        /// Produces two points on each of the figure's four edge lines, which MeasureStyle and
        /// MeasureBorderStyle intersect pairwise. For each edge, an end point and that point
        /// stepped borderWidth along the edge's unit direction go to Vector2Ex.Rotate with
        /// perpendicular or inversePerpendicular; a negative borderWidth steps the other way.
        /// </summary>
        private void MeasurePosition(FigureRect rect, ref ParallelogramStyle style, float borderWidth,
            out Vector2 lb, out Vector2 lt, out Vector2 rb, out Vector2 rt,
            out Vector2 bl, out Vector2 br, out Vector2 tl, out Vector2 tr)
        {
            // The left edge runs from leftBottom to the shifted top-left corner. Its direction is
            // reversed when exactly one size component is negative, i.e. the rect is mirrored on a
            // single axis; the same test is used for the other edges.
            var apexLftBtm = rect.size.x * rect.size.y < 0f ? (rect.leftBottom - style.adjustLeftTop).normalized : (style.adjustLeftTop - rect.leftBottom).normalized;
            lb = Vector2Ex.Rotate(ref rect.leftBottom, rect.leftBottom + apexLftBtm * borderWidth, inversePerpendicular);
            lt = Vector2Ex.Rotate(ref style.adjustLeftTop, style.adjustLeftTop + apexLftBtm * borderWidth, inversePerpendicular);

            // The right edge is parallel to the left one, from the shifted bottom-right corner to
            // rightTop, and is rotated with perpendicular where the left edge uses
            // inversePerpendicular.
            var apexRgtUpp = rect.size.x * rect.size.y < 0f ? (style.adjustRightBottom - rect.rightTop).normalized : (rect.rightTop - style.adjustRightBottom).normalized;
            rb = Vector2Ex.Rotate(ref style.adjustRightBottom, style.adjustRightBottom + apexRgtUpp * borderWidth, perpendicular);
            rt = Vector2Ex.Rotate(ref rect.rightTop, rect.rightTop + apexRgtUpp * borderWidth, perpendicular);

            // Top and bottom share one horizontal direction. The rect's own corners serve as
            // points on these lines, since MeasurePrepare moved corners only along x and they stay
            // on the same lines as the figure's edges.
            var apexTop = rect.size.x * rect.size.y < 0f ? (rect.leftBottom - rect.rightBottom).normalized : (rect.rightBottom - rect.leftBottom).normalized;
            bl = Vector2Ex.Rotate(ref rect.leftBottom, rect.leftBottom + apexTop * borderWidth, perpendicular);
            br = Vector2Ex.Rotate(ref rect.rightBottom, rect.rightBottom + apexTop * borderWidth, perpendicular);
            tl = Vector2Ex.Rotate(ref rect.leftTop, rect.leftTop + apexTop * borderWidth, inversePerpendicular);
            tr = Vector2Ex.Rotate(ref rect.rightTop, rect.rightTop + apexTop * borderWidth, inversePerpendicular);
        }

        /// <summary>
        /// Zero width takes the corners from MeasurePrepare unchanged. Otherwise IntersectPoint
        /// fills each corner from one side line and the top or bottom line, e.g. leftBottomPos from
        /// the left and bottom lines.
        /// </summary>
        private void MeasureStyle(FigureRect rect, ref ParallelogramStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomPos = rect.leftBottom;
                style.leftTopPos = style.adjustLeftTop;
                style.rightBottomPos = style.adjustRightBottom;
                style.rightTopPos = rect.rightTop;
                return;
            }

            MeasurePosition(rect, ref style, borderWidth,
                out var lb, out var lt, out var rb, out var rt,
                out var bl, out var br, out var tl, out var tr);

            Vector2Ex.IntersectPoint(ref style.leftBottomPos, ref lb, ref lt, ref bl, ref br);
            Vector2Ex.IntersectPoint(ref style.leftTopPos, ref lb, ref lt, ref tl, ref tr);
            Vector2Ex.IntersectPoint(ref style.rightBottomPos, ref rb, ref rt, ref bl, ref br);
            Vector2Ex.IntersectPoint(ref style.rightTopPos, ref rb, ref rt, ref tl, ref tr);
        }

        /// <summary>
        /// Same construction as MeasureStyle, written to the outer border corners instead of the
        /// fill corners.
        /// </summary>
        private void MeasureBorderStyle(FigureRect rect, ref ParallelogramStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomBorderPos = rect.leftBottom;
                style.leftTopBorderPos = style.adjustLeftTop;
                style.rightBottomBorderPos = style.adjustRightBottom;
                style.rightTopBorderPos = rect.rightTop;
                return;
            }

            MeasurePosition(rect, ref style, borderWidth,
                out var lb, out var lt, out var rb, out var rt,
                out var bl, out var br, out var tl, out var tr);

            Vector2Ex.IntersectPoint(ref style.leftBottomBorderPos, ref lb, ref lt, ref bl, ref br);
            Vector2Ex.IntersectPoint(ref style.leftTopBorderPos, ref lb, ref lt, ref tl, ref tr);
            Vector2Ex.IntersectPoint(ref style.rightBottomBorderPos, ref rb, ref rt, ref bl, ref br);
            Vector2Ex.IntersectPoint(ref style.rightTopBorderPos, ref rb, ref rt, ref tl, ref tr);
        }

        private void DrawFigure(VertexHelper vh, ref ParallelogramStyle style, Color color)
        {
            AddQuad(vh, ref style.leftBottomPos, ref style.leftTopPos,
                ref style.rightTopPos, ref style.rightBottomPos, ref color);
        }

        /// <summary>
        /// Left, right, bottom and top strips, each joining two outer border corners to the
        /// matching fill corners.
        /// </summary>
        private void DrawBorderFigure(VertexHelper vh, ref ParallelogramStyle style, Color color)
        {
            AddQuad(vh, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.leftTopPos, ref style.leftBottomPos, ref color);
            AddQuad(vh, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.rightBottomPos, ref color);

            AddQuad(vh, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.rightBottomPos, ref style.leftBottomPos, ref color);
            AddQuad(vh, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.leftTopPos, ref color);
        }

        /// <summary>
        /// Corner set for one rebuild: the two shifted corners from MeasurePrepare, the fill
        /// corners and the outer border corners.
        /// </summary>
        public struct ParallelogramStyle
        {
            public Vector2 adjustRightBottom;
            public Vector2 adjustLeftTop;
            public Vector2 leftBottomPos;
            public Vector2 leftTopPos;
            public Vector2 rightBottomPos;
            public Vector2 rightTopPos;
            public Vector2 leftBottomBorderPos;
            public Vector2 leftTopBorderPos;
            public Vector2 rightBottomBorderPos;
            public Vector2 rightTopBorderPos;
        }
    }
}
