/*
 * Draws a UI mesh of a thick arrow, a rectangular shaft plus a triangular head whose tip lies on
 * the rect's right edge, with an optional border ring, and lets two drag thumbs change its
 * proportions. On each rebuild OnPopulateMesh lays out the raw outline with MeasurePrepare. It
 * then derives a fill outline and a border outline by moving every edge and crossing neighbouring
 * edges, and emits the border quads before the fill shapes. The two Process methods turn a thumb
 * position back into arrowRatio or thicknessRatio and mark the graphic dirty, and each rebuild
 * moves both thumbs to match the current ratios. All corner points pass between steps in one
 * ThickArrowStyle value handed along by ref.
 */
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;

namespace Vallerio.SpaceMaker.Graphics
{
    public class ThickArrowsGraphics : BorderFigureGraphics
    {
        /// <summary>
        /// Fraction of the rect width, measured from the left edge, where the head's base sits; 0.7
        /// on a width of 100 puts the base at x = 70 and leaves 30 for the head.
        /// </summary>
        [SerializeField, Range(0, 1)]
        internal float arrowRatio = 0.7f;

        /// <summary>
        /// Shaft height as a fraction of the full rect height, centred on the shaft line; 0.5 on a
        /// height of 40 gives a shaft 20 high.
        /// </summary>
        [SerializeField, Range(0, 1)]
        internal float thicknessRatio = 0.5f;

        /// <summary>
        /// Both thumb controls are used through ?., so either may be left unassigned and the arrow
        /// still draws.
        /// </summary>
        [SerializeField]
        private RatioPropertyControl arrowRatioControl;

        [SerializeField]
        private RatioPropertyControl thicknessRatioControl;

        /// <summary>
        /// Vertical position of the shaft centre as a fraction of the height; nothing shown here
        /// changes it, and at 0.5 the shaft sits at mid-height, level with the tip.
        /// </summary>
        private float linePivotY = 0.5f;

        public void ProcessArrowRatio(GameObject thumbObject)
        {
            var localThumbCenterPosition = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform.parent, thumbObject.transform);
            var figureRect = MeasureRect();
            // Linear map of the thumb centre across the width: left 0, right 100, thumb at 70
            // gives 0.7. No clamp is applied, so a thumb outside the edges yields a value outside
            // the inspector's 0..1 range.
            this.arrowRatio = (localThumbCenterPosition.center.x - figureRect.leftBottom.x) / (figureRect.rightTop.x - figureRect.leftBottom.x);

            // Marking vertices and material dirty makes Unity rebuild the graphic, so
            // OnPopulateMesh redraws the arrow and repositions the thumbs with the new ratio.
            this.SetVerticesDirty();
            this.SetMaterialDirty();
        }

        public void ProcessThicknessRatio(GameObject thumbObject)
        {
            var localThumbCenterPosition = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform.parent, thumbObject.transform);
            var figureRect = MeasureRect();
            // Measures from the vertical centre up to the top edge, the inverse of
            // UpdateTicknessRatioControl: centre 20, top 40 and a thumb at 35 give 0.75, while a
            // thumb below the centre gives a negative ratio.
            this.thicknessRatio = (localThumbCenterPosition.center.y - figureRect.center.y) / (figureRect.rightTop.y - figureRect.center.y);

            this.SetVerticesDirty();
            this.SetMaterialDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Drops any vertices already in the helper so that only this rebuild's geometry is
            // emitted.
            vh.Clear();

            var figureRect = MeasureRect();

            ThickArrowStyle arrowStyle;
            // Only the raw outline is set here; the fill and border fields stay zero until
            // MeasureStyle and MeasureBorderStyle fill them. MeasureStyle must run before
            // DrawFigure, and MeasureBorderStyle before DrawBorderFigure.
            MeasurePrepare(figureRect, out arrowStyle);

            if (this.borderWidth > 0)
            {
                // The fill and border outlines get offsets that differ by borderWidth. Outside
                // keeps the fill on the raw outline and moves the border by +borderWidth. Inside
                // moves the fill by -borderWidth and puts the border on the raw outline. Boundary
                // splits the width as -borderWidth/2 and +borderWidth/2 around the raw outline.
                switch (borderMode)
                {
                    case BorderMode.Outside:
                        MeasureStyle(figureRect, ref arrowStyle, 0);
                        MeasureBorderStyle(figureRect, ref arrowStyle, borderWidth);

                        // Border quads go into the mesh first and the fill last, so the fill
                        // follows the ring in the vertex stream.
                        DrawBorderFigure(vh, ref arrowStyle, borderColor);
                        DrawFigure(vh, ref arrowStyle, this.color);
                        break;
                    case BorderMode.Inside:
                        MeasureStyle(figureRect, ref arrowStyle, -borderWidth);
                        MeasureBorderStyle(figureRect, ref arrowStyle, 0);

                        DrawBorderFigure(vh, ref arrowStyle, borderColor);
                        DrawFigure(vh, ref arrowStyle, this.color);
                        break;
                    case BorderMode.Boundary:
                    default:
                        MeasureStyle(figureRect, ref arrowStyle, -borderWidth * 0.5f);
                        MeasureBorderStyle(figureRect, ref arrowStyle, borderWidth * 0.5f);

                        DrawBorderFigure(vh, ref arrowStyle, borderColor);
                        DrawFigure(vh, ref arrowStyle, this.color);
                        break;
                }
            }
            else
            {
                MeasureStyle(figureRect, ref arrowStyle);
                DrawFigure(vh, ref arrowStyle, this.color);
            }

            //ratio control
            UpdateArrowRatioControl(figureRect);
            UpdateTicknessRatioControl(figureRect);
        }

        private void UpdateArrowRatioControl(FigureRect rect)
        {
            // Puts the arrow-ratio thumb on the top edge, directly above the head's base; width
            // 100 and ratio 0.7 place it at left + 70.
            var anchoredPosition = new Vector2(rect.leftBottom.x + rect.size.x * this.arrowRatio, rect.rightTop.y);
            this.arrowRatioControl?.UpdateThumbAnchorPosition(anchoredPosition);
        }

        private void UpdateTicknessRatioControl(FigureRect rect)
        {
            // Maps thicknessRatio 0..1 onto the centre to top range on the left edge;
            // with height 40 and ratio 0.5 the thumb is at bottom + 10 + 20 = 30.
            var anchoredPosition = new Vector2(rect.leftBottom.x, rect.leftBottom.y + rect.size.y * 0.5f * thicknessRatio + rect.size.y * 0.5f);
            this.thicknessRatioControl?.UpdateThumbAnchorPosition(anchoredPosition);
        }

        /// <summary>
        /// Lays out the raw outline from the ratios. Example: left-bottom (0,0), size (100,40),
        /// arrowRatio 0.7 and thicknessRatio 0.5 put the head base from (70,0) to (70,40) and the
        /// tip at (100,20), with shaft corners at (0,10), (0,30), (70,10) and (70,30).
        /// </summary>
        private void MeasurePrepare(FigureRect rect, out ThickArrowStyle style)
        {
            float left = rect.leftBottom.x;
            // The shaft's right end uses the same x as the head base, so the shaft meets the base
            // line.
            float right = rect.leftBottom.x + rect.size.x * this.arrowRatio;
            float centerY = (rect.rightTop.y - rect.leftBottom.y) * linePivotY + rect.leftBottom.y;
            float thickHalf = rect.size.y * 0.5f * thicknessRatio;

            style = new ThickArrowStyle
            {
                bottomPos = new Vector2(rect.leftBottom.x + rect.size.x * this.arrowRatio, rect.leftBottom.y),
                topPos = new Vector2(rect.leftTop.x + rect.size.x * this.arrowRatio, rect.leftTop.y),
                headPos = new Vector2(rect.rightTop.x, rect.center.y),
                leftBottomPos = new Vector2(left, centerY) + Vector2.down * thickHalf,
                leftTopPos = new Vector2(left, centerY) + Vector2.up * thickHalf,
                rightBottomPos = new Vector2(right, centerY) + Vector2.down * thickHalf,
                rightTopPos = new Vector2(right, centerY) + Vector2.up * thickHalf,
            };
        }

        /// <summary>
        /// Builds the fill outline by moving every edge of the raw outline by borderWidth and
        /// taking each corner where two neighbouring moved edges cross. A zero width copies the raw
        /// corners unchanged, and the sign of borderWidth decides which side the edges move to.
        /// </summary>
        private void MeasureStyle(FigureRect rect, ref ThickArrowStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.arrowBottomPos = style.bottomPos;
                style.arrowTopPos = style.topPos;
                style.arrowHeadPos = style.headPos;

                style.thickLeftBottomPos = style.leftBottomPos;
                style.thickLeftTopPos = style.leftTopPos;
                style.thickRightBottomPos = style.rightBottomPos;
                style.thickRightTopPos = style.rightTopPos;
            }
            else
            {
                // t, b, a and p are unit directions of the head's top slant, its bottom slant, its
                // base (top to bottom) and the shaft (right to left). All four flip when exactly
                // one of the rect's width and height is negative, so the side picked by
                // perpendicular and inversePerpendicular follows a mirrored rect.
                Vector2 t = rect.size.x * rect.size.y < 0 ? (style.topPos - style.headPos).normalized : (style.headPos - style.topPos).normalized;
                Vector2 b = rect.size.x * rect.size.y < 0 ? (style.bottomPos - style.headPos).normalized : (style.headPos - style.bottomPos).normalized;
                Vector2 a = rect.size.x * rect.size.y < 0 ? (style.topPos - style.bottomPos).normalized : (style.bottomPos - style.topPos).normalized;
                Vector2 p = rect.size.x * rect.size.y < 0 ? (style.rightBottomPos - style.leftBottomPos).normalized : (style.leftBottomPos - style.rightBottomPos).normalized;

                // Each moved edge is spanned by two points: an edge end plus a borderWidth step
                // along the edge direction, passed through Rotate. atl–ahl is the top slant and
                // abb–ahb the bottom slant.
                Vector2 atl = style.topPos.Rotate(style.topPos + t * borderWidth, inversePerpendicular);
                Vector2 ahl = style.headPos.Rotate(style.headPos + t * borderWidth, inversePerpendicular);
                Vector2 abb = style.bottomPos.Rotate(style.bottomPos + b * borderWidth, perpendicular);
                Vector2 ahb = style.headPos.Rotate(style.headPos + b * borderWidth, perpendicular);
                // The tip is the crossing of the two moved slants.
                Vector2Ex.IntersectPoint(ref style.arrowHeadPos, ref atl, ref ahl, ref abb, ref ahb);

                // att–avb is the moved head base. Each base corner is where a moved slant crosses
                // this line.
                Vector2 att = style.topPos.Rotate(style.topPos + a * borderWidth, perpendicular);
                Vector2 avb = style.bottomPos.Rotate(style.bottomPos + a * borderWidth, perpendicular);
                Vector2Ex.IntersectPoint(ref style.arrowTopPos, ref ahl, ref atl, ref avb, ref att);
                Vector2Ex.IntersectPoint(ref style.arrowBottomPos, ref ahb, ref abb, ref att, ref avb);

                // Shaft lines are the left end tlt–tlb along direction a, the top trt–vrt along p
                // and the bottom trb–vrb along p. The shaft's right corners lie on the moved base
                // line att–avb, which keeps the shaft joined to the head.
                Vector2 tlt = style.leftTopPos.Rotate(style.leftTopPos + a * borderWidth, perpendicular);
                Vector2 tlb = style.leftBottomPos.Rotate(style.leftBottomPos + a * borderWidth, perpendicular);
                Vector2 trt = style.leftTopPos.Rotate(style.leftTopPos + p * borderWidth, perpendicular);
                Vector2 trb = style.leftBottomPos.Rotate(style.leftBottomPos + p * borderWidth, inversePerpendicular);
                Vector2 vrt = style.rightTopPos.Rotate(style.rightTopPos + p * borderWidth, perpendicular);
                Vector2 vrb = style.rightBottomPos.Rotate(style.rightBottomPos + p * borderWidth, inversePerpendicular);
                Vector2Ex.IntersectPoint(ref style.thickLeftTopPos, ref tlt, ref tlb, ref trt, ref vrt);
                Vector2Ex.IntersectPoint(ref style.thickLeftBottomPos, ref tlt, ref tlb, ref trb, ref vrb);
                Vector2Ex.IntersectPoint(ref style.thickRightTopPos, ref att, ref avb, ref trt, ref vrt);
                Vector2Ex.IntersectPoint(ref style.thickRightBottomPos, ref att, ref avb, ref trb, ref vrb);
            }
        }

        /// <summary>
        /// Same construction as MeasureStyle, but written into the border fields. This lets the
        /// fill and border outlines move by different amounts, and the ring between them is as wide
        /// as that difference.
        /// </summary>
        private void MeasureBorderStyle(FigureRect rect, ref ThickArrowStyle style, float borderWidth = 0)
        {
            if (borderWidth == 0)
            {
                style.arrowBottomBorderPos = style.bottomPos;
                style.arrowTopBorderPos = style.topPos;
                style.arrowHeadBorderPos = style.headPos;

                style.thickLeftBottomBorderPos = style.leftBottomPos;
                style.thickLeftTopBorderPos = style.leftTopPos;
                style.thickRightBottomBorderPos = style.rightBottomPos;
                style.thickRightTopBorderPos = style.rightTopPos;
            }
            else
            {
                Vector2 t = rect.size.x * rect.size.y < 0 ? (style.topPos - style.headPos).normalized : (style.headPos - style.topPos).normalized;
                Vector2 b = rect.size.x * rect.size.y < 0 ? (style.bottomPos - style.headPos).normalized : (style.headPos - style.bottomPos).normalized;
                Vector2 a = rect.size.x * rect.size.y < 0 ? (style.topPos - style.bottomPos).normalized : (style.bottomPos - style.topPos).normalized;
                Vector2 p = rect.size.x * rect.size.y < 0 ? (style.rightBottomPos - style.leftBottomPos).normalized : (style.leftBottomPos - style.rightBottomPos).normalized;

                Vector2 atl = style.topPos.Rotate(style.topPos + t * borderWidth, inversePerpendicular);
                Vector2 ahl = style.headPos.Rotate(style.headPos + t * borderWidth, inversePerpendicular);
                Vector2 abb = style.bottomPos.Rotate(style.bottomPos + b * borderWidth, perpendicular);
                Vector2 ahb = style.headPos.Rotate(style.headPos + b * borderWidth, perpendicular);
                Vector2Ex.IntersectPoint(ref style.arrowHeadBorderPos, ref atl, ref ahl, ref abb, ref ahb);

                Vector2 att = style.topPos.Rotate(style.topPos + a * borderWidth, perpendicular);
                Vector2 avb = style.bottomPos.Rotate(style.bottomPos + a * borderWidth, perpendicular);
                Vector2Ex.IntersectPoint(ref style.arrowTopBorderPos, ref ahl, ref atl, ref avb, ref att);
                Vector2Ex.IntersectPoint(ref style.arrowBottomBorderPos, ref ahb, ref abb, ref att, ref avb);

                Vector2 tlt = style.leftTopPos.Rotate(style.leftTopPos + a * borderWidth, perpendicular);
                Vector2 tlb = style.leftBottomPos.Rotate(style.leftBottomPos + a * borderWidth, perpendicular);
                Vector2 trt = style.leftTopPos.Rotate(style.leftTopPos + p * borderWidth, perpendicular);
                Vector2 trb = style.leftBottomPos.Rotate(style.leftBottomPos + p * borderWidth, inversePerpendicular);
                Vector2 vrt = style.rightTopPos.Rotate(style.rightTopPos + p * borderWidth, perpendicular);
                Vector2 vrb = style.rightBottomPos.Rotate(style.rightBottomPos + p * borderWidth, inversePerpendicular);
                Vector2Ex.IntersectPoint(ref style.thickLeftTopBorderPos, ref tlt, ref tlb, ref trt, ref vrt);
                Vector2Ex.IntersectPoint(ref style.thickLeftBottomBorderPos, ref tlt, ref tlb, ref trb, ref vrb);
                Vector2Ex.IntersectPoint(ref style.thickRightTopBorderPos, ref att, ref avb, ref trt, ref vrt);
                Vector2Ex.IntersectPoint(ref style.thickRightBottomBorderPos, ref att, ref avb, ref trb, ref vrb);
            }
        }

        /// <summary>
        /// The fill is one triangle for the head and one quad for the shaft, both taken from the
        /// fill outline.
        /// </summary>
        private void DrawFigure(VertexHelper vh, ref ThickArrowStyle style, Color color)
        {
            AddTriangle(vh, ref style.arrowBottomPos, ref style.arrowTopPos, ref style.arrowHeadPos, ref color);
            AddQuad(vh, ref style.thickLeftBottomPos, ref style.thickLeftTopPos, ref style.thickRightTopPos, ref style.thickRightBottomPos, ref color);
        }

        /// <summary>
        /// The ring is seven quads, each joining a stretch of the fill outline to the same stretch
        /// of the border outline. In order they cover the two slants, the parts of the head base
        /// below and above the shaft, and the shaft's bottom, left end and top.
        /// </summary>
        private void DrawBorderFigure(VertexHelper vh, ref ThickArrowStyle style, Color color)
        {
            AddQuad(vh, ref style.arrowTopPos, ref style.arrowTopBorderPos, ref style.arrowHeadBorderPos, ref style.arrowHeadPos, ref color);
            AddQuad(vh, ref style.arrowBottomBorderPos, ref style.arrowBottomPos, ref style.arrowHeadPos, ref style.arrowHeadBorderPos, ref color);
            AddQuad(vh, ref style.arrowBottomBorderPos, ref style.thickRightBottomBorderPos, ref style.thickRightBottomPos, ref style.arrowBottomPos, ref color);

            AddQuad(vh, ref style.thickLeftBottomBorderPos, ref style.thickLeftBottomPos, ref style.thickRightBottomPos, ref style.thickRightBottomBorderPos, ref color);
            AddQuad(vh, ref style.thickLeftBottomBorderPos, ref style.thickLeftTopBorderPos, ref style.thickLeftTopPos, ref style.thickLeftBottomPos, ref color);
            AddQuad(vh, ref style.thickLeftTopPos, ref style.thickLeftTopBorderPos, ref style.thickRightTopBorderPos, ref style.thickRightTopPos, ref color);
            AddQuad(vh, ref style.thickRightTopBorderPos, ref style.arrowTopBorderPos, ref style.arrowTopPos, ref style.thickRightTopPos, ref color);
        }

        /// <summary>
        /// Corner storage for one rebuild. The first seven points are the raw outline, the arrow
        /// and thick points are the fill outline, and the Border points are the border outline.
        /// </summary>
        public struct ThickArrowStyle
        {
            public Vector2 headPos, topPos, bottomPos;
            public Vector2 leftTopPos, leftBottomPos, rightTopPos, rightBottomPos;
            public Vector2 arrowHeadPos, arrowTopPos, arrowBottomPos;
            public Vector2 thickLeftTopPos, thickLeftBottomPos, thickRightTopPos, thickRightBottomPos;

            //borderLine
            public Vector2 arrowHeadBorderPos, arrowTopBorderPos, arrowBottomBorderPos;
            public Vector2 thickLeftTopBorderPos, thickLeftBottomBorderPos, thickRightTopBorderPos, thickRightBottomBorderPos;
        }
    }
}
