/*
 * Draws a UI mesh of a trapezoid whose two top corners are moved inward by topVetexRatio of the
 * width, with an optional border ring, and lets one drag thumb change that inset. OnPopulateMesh
 * first computes the inset top corners. It then derives a fill outline and a border outline by
 * moving each of the four edges and crossing neighbouring edges, and emits the border quads before
 * the fill quad. Correction runs at the end of MeasureBorderStyle and pulls top corners that land
 * past the centre back to it. ProcessTopVectexRatio maps the thumb back to the ratio and marks the
 * graphic dirty, and each rebuild moves the thumb to match.
 */
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;

namespace Vallerio.SpaceMaker.Graphics
{
    public class TrapezoidGraphics : BorderFigureGraphics
    {
        /// <summary>
        /// Inset of each top corner as a fraction of the width: width 100 and 0.2 put the top
        /// corners at x 20 and 80, and 0.5 brings both to the centre, which makes the shape a
        /// triangle.
        /// </summary>
        [SerializeField, Range(0, 0.5f)]
        internal float topVetexRatio = 0.5f;

        /// <summary>
        /// Used through ?., so the figure still draws when no control is assigned.
        /// </summary>
        [SerializeField]
        private RatioPropertyControl topVetexRatioControl;

        /// <summary>
        /// Converts the thumb's x offset from the left edge, less the quarter-width thumb offset,
        /// into the ratio, clamped to the 0..0.5 range shown in the inspector.
        /// </summary>
        public void ProcessTopVectexRatio(GameObject thumbObject)
        {
            var localThumbCenterPosition = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform.parent, thumbObject.transform);
            var figureRect = MeasureRect();
            // Example: width 100 starting at x 0 and a thumb at 45 give 0.45 - 0.25 = 0.2; a thumb
            // at 10 gives -0.15, which is clamped to 0.
            this.topVetexRatio = Mathf.Clamp((localThumbCenterPosition.center.x - figureRect.leftBottom.x) / (figureRect.rightTop.x - figureRect.leftBottom.x) - 0.25f, 0f, 0.5f);

            this.SetVerticesDirty();
            this.SetMaterialDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            var figureRect = MeasureRect();

            TrapezoidStyle style;
            // Only the inset top corners are computed here; MeasureStyle fills the fill corners,
            // and MeasureBorderStyle fills the border corners when there is a border.
            MeasurePrepare(figureRect, out style);

            if (this.borderWidth > 0)
            {
                // Outside puts the fill on the raw outline and the border at +borderWidth. Inside
                // puts the fill at -borderWidth and the border on the raw outline. Boundary uses
                // -borderWidth/2 and +borderWidth/2. Correction runs only in these branches,
                // because only they call MeasureBorderStyle.
                switch (borderMode)
                {
                    case BorderMode.Outside:
                        MeasureStyle(figureRect, ref style, 0);
                        MeasureBorderStyle(figureRect, ref style, borderWidth);

                        DrawBorderFigure(vh, ref style, BorderColor);
                        DrawFigure(vh, ref style, this.color);
                        break;
                    case BorderMode.Inside:
                        MeasureStyle(figureRect, ref style, -borderWidth);
                        MeasureBorderStyle(figureRect, ref style, 0);

                        DrawBorderFigure(vh, ref style, BorderColor);
                        DrawFigure(vh, ref style, this.color);
                        break;
                    case BorderMode.Boundary:
                    default:
                        MeasureStyle(figureRect, ref style, -borderWidth * 0.5f);
                        MeasureBorderStyle(figureRect, ref style, borderWidth * 0.5f);

                        DrawBorderFigure(vh, ref style, BorderColor);
                        DrawFigure(vh, ref style, this.color);
                        break;
                }
            }
            else
            {
                MeasureStyle(figureRect, ref style);
                DrawFigure(vh, ref style, this.color);
            }

            UpdateTopVetexRatio(figureRect);
        }

        private void UpdateTopVetexRatio(FigureRect rect)
        {
            // Inverse of ProcessTopVectexRatio: ratio 0.2 on width 100 puts the thumb 45 from the
            // left on the top edge. Over the 0..0.5 range the thumb moves across the middle half
            // of the width.
            var anchoredPosition = new Vector2(rect.leftBottom.x + rect.size.x * (topVetexRatio + 0.25f), rect.rightTop.y);
            this.topVetexRatioControl?.UpdateThumbAnchorPosition(anchoredPosition);
        }

        private void MeasurePrepare(FigureRect rect, out TrapezoidStyle style)
        {
            // Example: width 100 and ratio 0.2 give ofs 20, so each top corner sits 20 in from its
            // side.
            var ofs = rect.size.x * this.topVetexRatio;

            style = new TrapezoidStyle
            {
                adjustRightTop = new Vector2(rect.rightTop.x - ofs, rect.rightTop.y),
                adjustLeftTop = new Vector2(rect.leftTop.x + ofs, rect.leftTop.y)
            };
        }

        /// <summary>
        /// Returns four moved edge lines as point pairs: left slant lb–lt, right slant rb–rt,
        /// bottom bl–br and top tl–tr. Each pair is an edge's endpoints plus a borderWidth step
        /// along the edge direction, passed through Rotate. The directions flip when exactly one of
        /// width and height is negative, and the top line uses the rect's full top corners, which
        /// share a line with the inset ones.
        /// </summary>
        private void MeasurePosition(FigureRect rect, ref TrapezoidStyle style, float borderWidth, out Vector2 lb, out Vector2 lt, out Vector2 rb, out Vector2 rt, out Vector2 bl, out Vector2 br, out Vector2 tl, out Vector2 tr)
        {
            var lq = rect.size.x * rect.size.y < 0 ? (rect.leftBottom - style.adjustLeftTop).normalized : (style.adjustLeftTop - rect.leftBottom).normalized;
            lb = rect.leftBottom.Rotate(rect.leftBottom + lq * borderWidth, inversePerpendicular);
            lt = style.adjustLeftTop.Rotate(style.adjustLeftTop + lq * borderWidth, inversePerpendicular);

            var rq = rect.size.x * rect.size.y < 0 ? (rect.rightBottom - style.adjustRightTop).normalized : (style.adjustRightTop - rect.rightBottom).normalized;
            rb = rect.rightBottom.Rotate(rect.rightBottom + rq * borderWidth, perpendicular);
            rt = style.adjustRightTop.Rotate(style.adjustRightTop + rq * borderWidth, perpendicular);

            var q = rect.size.x * rect.size.y < 0 ? (rect.leftBottom - rect.rightBottom).normalized : (rect.rightBottom - rect.leftBottom).normalized;
            bl = rect.leftBottom.Rotate(rect.leftBottom + q * borderWidth, perpendicular);
            br = rect.rightBottom.Rotate(rect.rightBottom + q * borderWidth, perpendicular);
            tl = rect.leftTop.Rotate(rect.leftTop + q * borderWidth, inversePerpendicular);
            tr = rect.rightTop.Rotate(rect.rightTop + q * borderWidth, inversePerpendicular);
        }

        /// <summary>
        /// A zero width copies the raw corners; otherwise each corner is where its two neighbouring
        /// moved edges cross.
        /// </summary>
        private void MeasureStyle(FigureRect rect, ref TrapezoidStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomPos = rect.leftBottom;
                style.leftTopPos = style.adjustLeftTop;
                style.rightBottomPos = rect.rightBottom;
                style.rightTopPos = style.adjustRightTop;
            }
            else
            {
                this.MeasurePosition(rect, ref style, borderWidth, out Vector2 lb, out Vector2 lt, out Vector2 rb, out Vector2 rt, out Vector2 bl, out Vector2 br, out Vector2 tl, out Vector2 tr);

                Vector2Ex.IntersectPoint(ref style.leftBottomPos, ref lb, ref lt, ref bl, ref br);
                Vector2Ex.IntersectPoint(ref style.leftTopPos, ref lb, ref lt, ref tl, ref tr);
                Vector2Ex.IntersectPoint(ref style.rightBottomPos, ref rb, ref rt, ref bl, ref br);
                Vector2Ex.IntersectPoint(ref style.rightTopPos, ref rb, ref rt, ref tl, ref tr);
            }
        }

        /// <summary>
        /// Same construction as MeasureStyle, but into the border fields, then Correction adjusts
        /// both sets. Correction relies on MeasureStyle having already set the fill corners, which
        /// OnPopulateMesh ensures by calling it first.
        /// </summary>
        private void MeasureBorderStyle(FigureRect rect, ref TrapezoidStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.leftBottomBorderPos = rect.leftBottom;
                style.leftTopBorderPos = style.adjustLeftTop;
                style.rightBottomBorderPos = rect.rightBottom;
                style.rightTopBorderPos = style.adjustRightTop;
            }
            else
            {
                this.MeasurePosition(rect, ref style, borderWidth, out Vector2 lb, out Vector2 lt, out Vector2 rb, out Vector2 rt, out Vector2 bl, out Vector2 br, out Vector2 tl, out Vector2 tr);

                Vector2Ex.IntersectPoint(ref style.leftBottomBorderPos, ref lb, ref lt, ref bl, ref br);
                Vector2Ex.IntersectPoint(ref style.leftTopBorderPos, ref lb, ref lt, ref tl, ref tr);
                Vector2Ex.IntersectPoint(ref style.rightBottomBorderPos, ref rb, ref rt, ref bl, ref br);
                Vector2Ex.IntersectPoint(ref style.rightTopBorderPos, ref rb, ref rt, ref tl, ref tr);
            }

            Correction(rect, ref style);
        }

        /// <summary>
        /// Vector2Ex.IntersectPoint로 구한 점이 border를 가질 경우 점의 위치가 잘못되는 경우가 있음.
        /// 도형에 숨겨진다거나... 어쩔수 없이 직접 보정함. 
        /// </summary>
        private void Correction(FigureRect rect, ref TrapezoidStyle style)
        {
            // A negative width mirrors the rect, so left and right swap sides of the centre.
            var side = Mathf.Sign(rect.size.x);
            // A moved slant can cross the top line past the centre, for example at ratio 0.5,
            // where both raw top corners already sit on the centre. Each top corner, fill and
            // border alike, is held on its own side of the centre.
            if ((style.leftTopPos.x - rect.center.x) * side > 0)
            {
                style.leftTopPos.x = rect.center.x;
            }
            if ((style.rightTopPos.x - rect.center.x) * side < 0)
            {
                style.rightTopPos.x = rect.center.x;
            }
            if ((style.leftTopBorderPos.x - rect.center.x) * side > 0)
            {
                style.leftTopBorderPos.x = rect.center.x;
            }
            if ((style.rightTopBorderPos.x - rect.center.x) * side < 0)
            {
                style.rightTopBorderPos.x = rect.center.x;
            }
        }

        /// <summary>
        /// The fill is a single quad over the fill outline.
        /// </summary>
        private void DrawFigure(VertexHelper vh, ref TrapezoidStyle style, Color color)
        {
            AddQuad(vh, ref style.leftBottomPos, ref style.leftTopPos, ref style.rightTopPos, ref style.rightBottomPos, ref color);
        }

        /// <summary>
        /// The border ring is four quads, one per side, each joining that side's border corners to
        /// its fill corners.
        /// </summary>
        private void DrawBorderFigure(VertexHelper vh, ref TrapezoidStyle style, Color color)
        {
            AddQuad(vh, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.leftTopPos, ref style.leftBottomPos, ref color);
            AddQuad(vh, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.rightBottomPos, ref color);
            AddQuad(vh, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.leftTopPos, ref color);
            AddQuad(vh, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.rightBottomPos, ref style.leftBottomPos, ref color);
        }

        /// <summary>
        /// The adjust points are the inset raw top corners, the Pos fields are the fill outline and
        /// the BorderPos fields are the border outline.
        /// </summary>
        public struct TrapezoidStyle
        {
            public Vector2 adjustRightTop;
            public Vector2 adjustLeftTop;
            public Vector2 leftBottomPos, leftTopPos, rightBottomPos, rightTopPos;

            public Vector2 leftBottomBorderPos, leftTopBorderPos, rightBottomBorderPos, rightTopBorderPos;
        }
    }
}
