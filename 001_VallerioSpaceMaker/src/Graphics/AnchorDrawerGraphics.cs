/*
 * Draws a bordered rectangle for Unity UI with a marker outside it. The marker is either a sprite
 * joined to the rectangle by a band (the Circle shape) or a triangular tail, and it attaches to
 * whichever half-side the line towards a target point crosses. Public setters store the serialized
 * settings and mark the vertices dirty, so Unity rebuilds the mesh through OnPopulateMesh. Each
 * rebuild fills one AnchorTypeStyle struct in a fixed order. MeasurePrepare finds the attachment
 * side and the inner and outer corners, MeasureStyle builds the marker geometry from those, and
 * DrawFigure emits the quads and triangles. UpdateAnchorPosition sets the offset so the marker
 * lands on another UI object's anchored position.
 */
namespace Vallerio.SpaceMaker.Graphics
{
    using UnityEngine;
    using UnityEngine.UI;
    using Vallerio.SpaceMaker.Authoring;
    using System;

    public class AnchorDrawerGraphics : FigureGraphics
    {
        /// <summary>
        /// Sprite whose texture mainTexture returns; only the Circle marker spans its full UV
        /// range, every other part samples its middle.
        /// </summary>
        [SerializeField]
        private Sprite sprite;
        /// <summary>
        /// Like every setter in this class, it stores the value and calls SetVerticesDirty, so the
        /// change appears when Unity UI next rebuilds the mesh through OnPopulateMesh rather than
        /// immediately.
        /// </summary>
        public Sprite Sprite
        {
            get { return this.sprite; }
            set
            {
                this.sprite = value;
                this.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Circle selects the sprite marker and band; every other value takes the triangle path in
        /// MeasureStyle and DrawFigure.
        /// </summary>
        [SerializeField]
        private AnchorShape anchorShape;
        public AnchorShape Shape
        {
            get { return this.anchorShape; }
            set
            {
                this.anchorShape = value;
                this.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Marker position relative to the rect centre: MeasureDirection sets anchorCenter to
        /// offset + rect.center, so this value decides which half-side the marker attaches to.
        /// </summary>
        [SerializeField]
        private Vector2 offset = Vector2.zero;
        public Vector2 Offset
        {
            get { return this.offset; }
            set
            {
                this.offset = value;
                this.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Full width and height of the Circle marker's quad, which is centred on anchorCenter.
        /// </summary>
        [SerializeField]
        private Vector2 anchorSize = Vector2.one;
        public Vector2 AnchorSize
        {
            get { return this.anchorSize; }
            set
            {
                this.anchorSize = value;
                this.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Scales, component by component, the half-step from tailCenter and anchorCenter that
        /// MeasureStyle turns sideways to place the Circle band's corners.
        /// </summary>
        [SerializeField]
        private Vector2 tailSize = Vector2.one;
        public Vector2 TailSize
        {
            get { return this.tailSize; }
            set
            {
                this.tailSize = value;
                this.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Thickness of the frame added outside the rect and beside the triangle's edges; Range
        /// only limits the Inspector slider, and the setter accepts any value.
        /// </summary>
        [SerializeField]
        [Range(0, 100)]
        private float borderWidth;
        public float BorderWidth
        {
            get { return this.borderWidth; }
            set
            {
                this.borderWidth = value;
                this.SetVerticesDirty();
            }
        }

        /// <summary>
        /// Colour of the frame strips, the Circle marker and band, and the triangle's edge strips;
        /// the rect fill and triangle body use the Graphic's own color.
        /// </summary>
        [SerializeField]
        private Color borderColor = Color.white;
        public Color BorderColor
        {
            get { return this.borderColor; }
            set
            {
                this.borderColor = value;
                this.SetVerticesDirty();
            }
        }

        /// <summary>
        /// UV coordinate given to every vertex of the solid parts, so they all sample the middle of
        /// mainTexture instead of mapping the texture across them.
        /// </summary>
        public readonly Vector2 center = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Eight half-sides of the rect in perimeter order: the first word is the side, the second
        /// the half of it. Values 0 to 7 go up the left side, across the top from left to right,
        /// down the right side and back along the bottom from right to left, matching the segments
        /// built in MeasureDirection.
        /// </summary>
        public enum AnchorDirection
        {
            /// <summary>
            /// Kept when the test segment crosses none of the eight half-sides; then no marker is
            /// drawn and tailCenter falls back to the rect centre.
            /// </summary>
            Unknown = -1,
            LeftBottom = 0,
            LeftTop = 1,
            TopLeft = 2,
            TopRight = 3,
            RightTop = 4,
            RightBottom = 5,
            BottomRight = 6,
            BottomLeft = 7
        }

        /// <summary>
        /// Scratch geometry for one mesh rebuild, created in MeasurePrepare and passed by ref so
        /// that MeasureStyle and DrawFigure read and fill the same local value in OnPopulateMesh.
        /// </summary>
        public struct AnchorTypeStyle
        {
            /// <summary>
            /// Sign of the rect's width and height, each 1 or -1 (Mathf.Sign gives 1 for zero); it
            /// pushes border offsets outward even when an axis is flipped.
            /// </summary>
            public Vector2 scalar;

            public AnchorDirection direction;
            /// <summary>
            /// Tip of the triangle or centre of the sprite marker, set as a side effect of
            /// MeasureDirection.
            /// </summary>
            public Vector2 anchorCenter;
            /// <summary>
            /// Point on the rect edge where the marker joins: for Circle the middle of the side,
            /// for a triangle the middle of the half-side.
            /// </summary>
            public Vector2 tailCenter;

            /// <summary>
            /// Corners of the sprite marker's quad.
            /// </summary>
            public Vector2 anchorLeftBottomPos;
            public Vector2 anchorRightTopPos;
            public Vector2 tailLeftBottomPos;
            public Vector2 tailRightTopPos;
            /// <summary>
            /// How many of the two band edges met the outer border side; DrawFigure draws the band
            /// only when both did.
            /// </summary>
            public int adjustLineCnt;

            /// <summary>
            /// Corners of the Circle band: the Bottom pair starts near tailCenter and may be moved
            /// onto the outer border side, while the Top pair sits at the marker.
            /// </summary>
            public Vector2 lineLeftBottomPos;
            public Vector2 lineLeftTopPos;
            public Vector2 lineRightBottomPos;
            public Vector2 lineRightTopPos;

            /// <summary>
            /// Ends of the triangle's base on the rect side.
            /// </summary>
            public Vector2 anchorLeftPos;
            public Vector2 anchorRightPos;

            /// <summary>
            /// Outer corners of the triangle's frame: the tip beyond anchorCenter and the two
            /// points where the frame lines meet the rect side.
            /// </summary>
            public Vector2 anchorBorderCenter;
            public Vector2 anchorLeftBorderPos;
            public Vector2 anchorRightBorderPos;

            /// <summary>
            /// Inner rect corners; the matching Border fields are the same corners pushed out by
            /// borderWidth on both axes.
            /// </summary>
            public Vector2 leftBottomPos;
            public Vector2 rightBottomPos;
            public Vector2 leftTopPos;
            public Vector2 rightTopPos;

            public Vector2 leftBottomBorderPos;
            public Vector2 rightBottomBorderPos;
            public Vector2 leftTopBorderPos;
            public Vector2 rightTopBorderPos;
        }

        /// <summary>
        /// Texture for the whole mesh: the sprite's texture, or Graphic's shared white texture when
        /// no sprite is set.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                if (this.sprite == null)
                {
                    return s_WhiteTexture;
                }

                return this.sprite.texture;
            }
        }

        /// <summary>
        /// Moves the marker onto another UI object. Offset becomes that object's anchoredPosition
        /// minus the rect centre, so the next rebuild puts anchorCenter exactly at that position.
        /// It fails if the object has no RectTransform, because GetComponent then yields nothing to
        /// read from.
        /// </summary>
        public void UpdateAnchorPosition(GameObject anchorObject)
        {
            var rect = this.MeasureRect();

            this.offset = anchorObject.GetComponent<UnityEngine.RectTransform>().anchoredPosition - rect.center;
            this.SetVerticesDirty();
        }

        /// <summary>
        /// Rebuilds the whole mesh whenever the vertices are dirty. The steps must run in this
        /// order: MeasureStyle reads the direction, tail centre and border corners that
        /// MeasurePrepare writes, and DrawFigure reads all of them.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Empties the previous vertices so each rebuild starts from a blank mesh.
            vh.Clear();

            var rect = this.MeasureRect();
            this.MeasurePrepare(rect, out var style);
            this.MeasureStyle(rect, ref style);
            // The border colour goes in as DrawFigure's color parameter and the Graphic's color as
            // its inColor fill.
            this.DrawFigure(vh, ref style, this.BorderColor, this.color);
        }

        /// <summary>
        /// Sets scalar, runs MeasureDirection (which also sets anchorCenter), places tailCenter on
        /// the chosen side, and builds the inner and outer corners.
        /// </summary>
        private void MeasurePrepare(FigureRect rect, out AnchorTypeStyle style)
        {
            style = new AnchorTypeStyle
            {
                scalar = new Vector2(Mathf.Sign(rect.size.x), Mathf.Sign(rect.size.y))
            };
            style.direction = this.MeasureDirection(rect, ref style);
            switch (style.direction)
            {
                case AnchorDirection.LeftBottom:
                    // Example for LeftBottom with leftBottom at (0,0) and leftCenter at (0,40):
                    // Circle attaches at (0,40), and a triangle at their midpoint (0,20). The
                    // other cases follow the same pattern for their own half-side.
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.leftCenter : ((rect.leftBottom + rect.leftCenter) * 0.5f);
                    break;
                case AnchorDirection.LeftTop:
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.leftCenter : ((rect.leftTop + rect.leftCenter) * 0.5f);
                    break;
                case AnchorDirection.TopLeft:
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.topCenter : ((rect.leftTop + rect.topCenter) * 0.5f);
                    break;
                case AnchorDirection.TopRight:
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.topCenter : ((rect.rightTop + rect.topCenter) * 0.5f);
                    break;
                case AnchorDirection.RightTop:
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.rightCenter : ((rect.rightTop + rect.rightCenter) * 0.5f);
                    break;
                case AnchorDirection.RightBottom:
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.rightCenter : ((rect.rightBottom + rect.rightCenter) * 0.5f);
                    break;
                case AnchorDirection.BottomRight:
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.bottomCenter : ((rect.rightBottom + rect.bottomCenter) * 0.5f);
                    break;
                case AnchorDirection.BottomLeft:
                    style.tailCenter = this.anchorShape == AnchorShape.Circle ? rect.bottomCenter : ((rect.leftBottom + rect.bottomCenter) * 0.5f);
                    break;
                default:
                    // Unknown: the rect centre; nothing is attached there because the marker is
                    // skipped.
                    style.tailCenter = rect.center;
                    break;
            }

            style.leftBottomPos = rect.leftBottom;
            style.rightBottomPos = rect.rightBottom;
            style.leftTopPos = rect.leftTop;
            style.rightTopPos = rect.rightTop;
            // Pushes the corners outward by borderWidth on each axis, signed by scalar so a
            // flipped rect still grows. Example: rect (0,0)-(100,80) with borderWidth 4 gives
            // (-4,-4) and (104,84).
            style.leftBottomBorderPos = rect.leftBottom + style.scalar * -this.borderWidth;
            style.rightTopBorderPos = rect.rightTop + style.scalar * this.borderWidth;
            // The other two outer corners reuse the x and y of those two, so the outer frame stays
            // axis-aligned.
            style.rightBottomBorderPos = new Vector2(style.rightTopBorderPos.x, style.leftBottomBorderPos.y);
            style.leftTopBorderPos = new Vector2(style.leftBottomBorderPos.x, style.rightTopBorderPos.y);
        }

        /// <summary>
        /// Computes the marker geometry for the chosen shape; with Unknown it only sets the Circle
        /// quad corners, and DrawFigure then ignores them.
        /// </summary>
        private void MeasureStyle(FigureRect rect, ref AnchorTypeStyle style)
        {
            // Circle shape: place the sprite quad, then, if a side was found, the band joining it
            // to the rect.
            if (this.anchorShape == AnchorShape.Circle)
            {
                // The round marker is a sprite rectangle of anchorSize centred on anchorCenter;
                // multiplying its size by scalar mirrors it with a flipped rect, so a negative width
                // or height still gives a positive-size quad.
                style.anchorLeftBottomPos = style.anchorCenter + this.anchorSize * -0.5f * style.scalar;
                style.anchorRightTopPos = style.anchorCenter + this.anchorSize * 0.5f * style.scalar;

                if (style.direction != AnchorDirection.Unknown)
                {
                    style.tailLeftBottomPos = (style.tailCenter + this.tailSize * -0.5f) * style.scalar;
                    style.tailRightTopPos = (style.tailCenter + this.tailSize * 0.5f) * style.scalar;

                    // Unit vector along the band, reversed when the product of width and height is
                    // negative, which happens only when exactly one axis is flipped.
                    Vector2 direction = (rect.size.x * rect.size.y < 0) ? (style.anchorCenter - style.tailCenter).normalized : (style.tailCenter - style.anchorCenter).normalized;

                    // Band corners at the rect end: a step of half tailSize along direction from
                    // tailCenter, passed to Vector2Ex.Rotate with tailCenter as pivot and turned
                    // by inversePerpendicular and perpendicular, gives one corner on each side of
                    // the band's line.
                    style.lineLeftBottomPos = Vector2Ex.Rotate(ref style.tailCenter, style.tailCenter + (direction * this.tailSize * 0.5f), inversePerpendicular);
                    style.lineRightBottomPos = Vector2Ex.Rotate(ref style.tailCenter, style.tailCenter + (direction * this.tailSize * 0.5f), perpendicular);

                    // The same two turns applied at anchorCenter give the band's corners at the
                    // marker end.
                    style.lineLeftTopPos = Vector2Ex.Rotate(ref style.anchorCenter, style.anchorCenter + (direction * this.tailSize * 0.5f), inversePerpendicular);
                    style.lineRightTopPos = Vector2Ex.Rotate(ref style.anchorCenter, style.anchorCenter + (direction * this.tailSize * 0.5f), perpendicular);

                    // Counts the band edges clipped below; adjustPos1 and adjustPos2 are kept
                    // separate so one result cannot overwrite the other.
                    style.adjustLineCnt = 0;
                    Vector2 adjustPos1 = Vector2.zero;
                    Vector2 adjustPos2 = Vector2.zero;

                    // Each case tests both band edges against the outer border side of the chosen
                    // direction. An edge that crosses it has its rect-end corner moved onto that
                    // border line, so the band starts at the outside of the frame.
                    switch (style.direction)
                    {
                        case AnchorDirection.LeftBottom:
                        case AnchorDirection.LeftTop:
                            if (Vector2Ex.IntersectPoint(ref adjustPos1, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.lineLeftBottomPos, ref style.lineLeftTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineLeftBottomPos = adjustPos1;
                                ++style.adjustLineCnt;
                            }
                            if (Vector2Ex.IntersectPoint(ref adjustPos2, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.lineRightBottomPos, ref style.lineRightTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineRightBottomPos = adjustPos2;
                                ++style.adjustLineCnt;
                            }
                            break;

                        case AnchorDirection.RightTop:
                        case AnchorDirection.RightBottom:
                            if (Vector2Ex.IntersectPoint(ref adjustPos1, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.lineLeftBottomPos, ref style.lineLeftTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineLeftBottomPos = adjustPos1;
                                ++style.adjustLineCnt;
                            }
                            if (Vector2Ex.IntersectPoint(ref adjustPos2, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.lineRightBottomPos, ref style.lineRightTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineRightBottomPos = adjustPos2;
                                ++style.adjustLineCnt;
                            }
                            break;

                        case AnchorDirection.TopLeft:
                        case AnchorDirection.TopRight:
                            if (Vector2Ex.IntersectPoint(ref adjustPos1, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.lineLeftBottomPos, ref style.lineLeftTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineLeftBottomPos = adjustPos1;
                                ++style.adjustLineCnt;
                            }
                            if (Vector2Ex.IntersectPoint(ref adjustPos2, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.lineRightBottomPos, ref style.lineRightTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineRightBottomPos = adjustPos2;
                                ++style.adjustLineCnt;
                            }
                            break;

                        case AnchorDirection.BottomRight:
                        case AnchorDirection.BottomLeft:
                            if (Vector2Ex.IntersectPoint(ref adjustPos1, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.lineLeftBottomPos, ref style.lineLeftTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineLeftBottomPos = adjustPos1;
                                ++style.adjustLineCnt;
                            }
                            if (Vector2Ex.IntersectPoint(ref adjustPos2, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.lineRightBottomPos, ref style.lineRightTopPos) == CrossType.IntersectPoint)
                            {
                                style.lineRightBottomPos = adjustPos2;
                                ++style.adjustLineCnt;
                            }
                            break;
                    }
                }
            }
            else if (style.direction != AnchorDirection.Unknown)
            {
                // Triangle path: the base is a quarter of the side long and centred on tailCenter,
                // along y for left and right sides and along x for top and bottom. Example: a rect
                // 80 high with LeftBottom puts tailCenter 20 above the bottom, so the base runs
                // from 10 to 30 above it.
                switch (style.direction)
                {
                    case AnchorDirection.LeftBottom:
                    case AnchorDirection.LeftTop:
                    case AnchorDirection.RightTop:
                    case AnchorDirection.RightBottom:
                        style.anchorLeftPos = new Vector2(style.tailCenter.x, style.tailCenter.y - (rect.size.y * 0.125f));
                        style.anchorRightPos = new Vector2(style.tailCenter.x, style.tailCenter.y + (rect.size.y * 0.125f));
                        break;

                    case AnchorDirection.TopLeft:
                    case AnchorDirection.TopRight:
                    case AnchorDirection.BottomRight:
                    case AnchorDirection.BottomLeft:
                        style.anchorLeftPos = new Vector2(style.tailCenter.x - (rect.size.x * 0.125f), style.tailCenter.y);
                        style.anchorRightPos = new Vector2(style.tailCenter.x + (rect.size.x * 0.125f), style.tailCenter.y);
                        break;
                }

                // Unit vectors from the tip to each base end, giving the directions of the
                // triangle's two slanted edges.
                Vector2 leftDir = (style.anchorLeftPos - style.anchorCenter).normalized;
                Vector2 rightDir = (style.anchorRightPos - style.anchorCenter).normalized;

                // Frame lines: both ends of the left edge take the same borderWidth step along
                // leftDir turned by LeftRadian, so points 1 and 2 describe a line beside that
                // edge. Points 3 and 4 do the same for the right edge with RightRadian.
                Vector2 adjustLinePos1 = Vector2Ex.Rotate(ref style.anchorLeftPos, style.anchorLeftPos + (leftDir * borderWidth), this.LeftRadian(style.direction));
                Vector2 adjustLinePos2 = Vector2Ex.Rotate(ref style.anchorCenter, style.anchorCenter + (leftDir * borderWidth), this.LeftRadian(style.direction));
                Vector2 adjustLinePos3 = Vector2Ex.Rotate(ref style.anchorRightPos, style.anchorRightPos + (rightDir * borderWidth), this.RightRadian(style.direction));
                Vector2 adjustLinePos4 = Vector2Ex.Rotate(ref style.anchorCenter, style.anchorCenter + (rightDir * borderWidth), this.RightRadian(style.direction));

                // Each case intersects the two frame lines with the inner rect side of the chosen
                // direction, giving where the frame meets the rect. It then intersects the two
                // frame lines with each other, giving the frame's tip.
                switch (style.direction)
                {
                    case AnchorDirection.LeftBottom:
                    case AnchorDirection.LeftTop:
                        Vector2Ex.IntersectPoint(ref style.anchorLeftBorderPos, ref style.leftBottomPos, ref style.leftTopPos, ref adjustLinePos1, ref adjustLinePos2);
                        Vector2Ex.IntersectPoint(ref style.anchorRightBorderPos, ref style.leftBottomPos, ref style.leftTopPos, ref adjustLinePos3, ref adjustLinePos4);
                        Vector2Ex.IntersectPoint(ref style.anchorBorderCenter, ref adjustLinePos1, ref adjustLinePos2, ref adjustLinePos3, ref adjustLinePos4);
                        break;

                    case AnchorDirection.RightTop:
                    case AnchorDirection.RightBottom:
                        Vector2Ex.IntersectPoint(ref style.anchorLeftBorderPos, ref style.rightBottomPos, ref style.rightTopPos, ref adjustLinePos1, ref adjustLinePos2);
                        Vector2Ex.IntersectPoint(ref style.anchorRightBorderPos, ref style.rightBottomPos, ref style.rightTopPos, ref adjustLinePos3, ref adjustLinePos4);
                        Vector2Ex.IntersectPoint(ref style.anchorBorderCenter, ref adjustLinePos1, ref adjustLinePos2, ref adjustLinePos3, ref adjustLinePos4);
                        break;

                    case AnchorDirection.TopLeft:
                    case AnchorDirection.TopRight:
                        Vector2Ex.IntersectPoint(ref style.anchorLeftBorderPos, ref style.leftTopPos, ref style.rightTopPos, ref adjustLinePos1, ref adjustLinePos2);
                        Vector2Ex.IntersectPoint(ref style.anchorRightBorderPos, ref style.leftTopPos, ref style.rightTopPos, ref adjustLinePos3, ref adjustLinePos4);
                        Vector2Ex.IntersectPoint(ref style.anchorBorderCenter, ref adjustLinePos1, ref adjustLinePos2, ref adjustLinePos3, ref adjustLinePos4);
                        break;

                    case AnchorDirection.BottomRight:
                    case AnchorDirection.BottomLeft:
                        Vector2Ex.IntersectPoint(ref style.anchorLeftBorderPos, ref style.leftBottomPos, ref style.rightBottomPos, ref adjustLinePos1, ref adjustLinePos2);
                        Vector2Ex.IntersectPoint(ref style.anchorRightBorderPos, ref style.leftBottomPos, ref style.rightBottomPos, ref adjustLinePos3, ref adjustLinePos4);
                        Vector2Ex.IntersectPoint(ref style.anchorBorderCenter, ref adjustLinePos1, ref adjustLinePos2, ref adjustLinePos3, ref adjustLinePos4);
                        break;
                }
            }
        }

        /// <summary>
        /// Emits the mesh: the rect fill, four border strips and the marker; color is the border
        /// colour and inColor the fill colour passed from OnPopulateMesh.
        /// </summary>
        private void DrawFigure(VertexHelper vh, ref AnchorTypeStyle style, Color color, Color inColor)
        {
            this.AddQuad(vh, ref style.leftBottomPos, ref style.leftTopPos, ref style.rightTopPos, ref style.rightBottomPos, ref inColor, this.center, this.center, this.center, this.center);

            // Each side's border strip is a trapezoid from the inner side to the outer side, so
            // neighbouring strips meet on the corner diagonals. On the side carrying a triangle,
            // the strip is split into two quads around the triangle's frame, using where the
            // frame's outer lines cross the inner side (c1, c3) and the outer side (c2, c4).
            if (this.anchorShape == AnchorShape.Triangle && (style.direction == AnchorDirection.LeftBottom || style.direction == AnchorDirection.LeftTop))
            {
                var c1 = Vector2.zero;
                var c2 = Vector2.zero;
                var c3 = Vector2.zero;
                var c4 = Vector2.zero;

                Vector2Ex.IntersectPoint(ref c1, ref style.leftBottomPos, ref style.leftTopPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c2, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c3, ref style.leftBottomPos, ref style.leftTopPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c4, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);

                // From the bottom-left corner to the left frame line, then from the right frame
                // line to the top-left corner; the other sides use the same layout.
                this.AddQuad(vh, ref style.leftBottomPos, ref style.leftBottomBorderPos, ref c2, ref c1, ref color, this.center, this.center, this.center, this.center);
                this.AddQuad(vh, ref c3, ref c4, ref style.leftTopBorderPos, ref style.leftTopPos, ref color, this.center, this.center, this.center, this.center);
            }
            else
            {
                // Plain left strip when no triangle sits on this side.
                this.AddQuad(vh, ref style.leftBottomBorderPos, ref style.leftTopBorderPos, ref style.leftTopPos, ref style.leftBottomPos, ref color, this.center, this.center, this.center, this.center);
            }

            // Right side, same scheme as the left.
            if (this.anchorShape == AnchorShape.Triangle && (style.direction == AnchorDirection.RightBottom || style.direction == AnchorDirection.RightTop))
            {
                var c1 = Vector2.zero;
                var c2 = Vector2.zero;
                var c3 = Vector2.zero;
                var c4 = Vector2.zero;

                Vector2Ex.IntersectPoint(ref c1, ref style.rightBottomPos, ref style.rightTopPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c2, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c3, ref style.rightBottomPos, ref style.rightTopPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c4, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);

                this.AddQuad(vh, ref style.rightBottomPos, ref style.rightBottomBorderPos, ref c2, ref c1, ref color, this.center, this.center, this.center, this.center);
                this.AddQuad(vh, ref c3, ref c4, ref style.rightTopBorderPos, ref style.rightTopPos, ref color, this.center, this.center, this.center, this.center);
            }
            else
            {
                this.AddQuad(vh, ref style.rightBottomBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.rightBottomPos, ref color, this.center, this.center, this.center, this.center);
            }

            // Top side, same scheme.
            if (this.anchorShape == AnchorShape.Triangle && (style.direction == AnchorDirection.TopLeft || style.direction == AnchorDirection.TopRight))
            {
                var c1 = Vector2.zero;
                var c2 = Vector2.zero;
                var c3 = Vector2.zero;
                var c4 = Vector2.zero;

                Vector2Ex.IntersectPoint(ref c1, ref style.leftTopPos, ref style.rightTopPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c2, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c3, ref style.leftTopPos, ref style.rightTopPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c4, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);

                this.AddQuad(vh, ref style.leftTopPos, ref style.leftTopBorderPos, ref c2, ref c1, ref color, this.center, this.center, this.center, this.center);
                this.AddQuad(vh, ref c3, ref c4, ref style.rightTopBorderPos, ref style.rightTopPos, ref color, this.center, this.center, this.center, this.center);
            }
            else
            {
                this.AddQuad(vh, ref style.leftTopBorderPos, ref style.rightTopBorderPos, ref style.rightTopPos, ref style.leftTopPos, ref color, this.center, this.center, this.center, this.center);
            }

            // Bottom side, same scheme.
            if (this.anchorShape == AnchorShape.Triangle && (style.direction == AnchorDirection.BottomLeft || style.direction == AnchorDirection.BottomRight))
            {
                var c1 = Vector2.zero;
                var c2 = Vector2.zero;
                var c3 = Vector2.zero;
                var c4 = Vector2.zero;

                Vector2Ex.IntersectPoint(ref c1, ref style.leftBottomPos, ref style.rightBottomPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c2, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c3, ref style.leftBottomPos, ref style.rightBottomPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);
                Vector2Ex.IntersectPoint(ref c4, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.anchorRightBorderPos, ref style.anchorBorderCenter);

                this.AddQuad(vh, ref style.leftBottomPos, ref style.leftBottomBorderPos, ref c2, ref c1, ref color, this.center, this.center, this.center, this.center);
                this.AddQuad(vh, ref c3, ref c4, ref style.rightBottomBorderPos, ref style.rightBottomPos, ref color, this.center, this.center, this.center, this.center);
            }
            else
            {
                this.AddQuad(vh, ref style.leftBottomBorderPos, ref style.rightBottomBorderPos, ref style.rightBottomPos, ref style.leftBottomPos, ref color, this.center, this.center, this.center, this.center);
            }

            // Circle marker: the sprite quad with full 0 to 1 UVs so the whole texture shows, plus
            // the band in the border colour only when both band edges were clipped to the frame.
            if (this.anchorShape == AnchorShape.Circle)
            {
                if (style.direction != AnchorDirection.Unknown)
                {
                    this.AddRect(vh, ref style.anchorLeftBottomPos, ref style.anchorRightTopPos, ref color, Vector2.zero, Vector2.one);

                    if (style.adjustLineCnt > 1)
                    {
                        this.AddQuad(vh, ref style.lineLeftBottomPos, ref style.lineLeftTopPos, ref style.lineRightTopPos, ref style.lineRightBottomPos, ref color, this.center, this.center, this.center, this.center);
                    }
                }
            }
            else
            {
                if (style.direction != AnchorDirection.Unknown)
                {
                    // Triangle body in the fill colour, then one border-coloured quad along each
                    // slanted edge, from the base on the rect side out to the frame tip.
                    this.AddTriangle(vh, ref style.anchorLeftPos, ref style.anchorCenter, ref style.anchorRightPos, ref inColor, this.center, this.center, this.center);
                    this.AddQuad(vh, ref style.anchorLeftBorderPos, ref style.anchorBorderCenter, ref style.anchorCenter, ref style.anchorLeftPos, ref color, this.center, this.center, this.center, this.center);
                    this.AddQuad(vh, ref style.anchorRightPos, ref style.anchorCenter, ref style.anchorBorderCenter, ref style.anchorRightBorderPos, ref color, this.center, this.center, this.center, this.center);
                }
            }
        }

        /// <summary>
        /// Picks the half-side the marker hangs from by testing, in enum order, which perimeter
        /// segment the segment from this object's anchoredPosition to anchorCenter crosses. The
        /// first hit wins and the loop stops. It also sets style.anchorCenter, which later steps
        /// rely on.
        /// </summary>
        private AnchorDirection MeasureDirection(FigureRect rect, ref AnchorTypeStyle style)
        {
            Vector2 outCrossPos = Vector2.zero;
            // This object's own anchoredPosition starts the test segment, so moving the graphic,
            // not only changing offset, can change the chosen side.
            Vector2 cubeAnchorPos = this.GetComponent<UnityEngine.RectTransform>().anchoredPosition;

            style.anchorCenter = this.offset + rect.center;
            AnchorDirection direction = AnchorDirection.Unknown;

            // Enum.GetValues sorts by unsigned value, so Unknown (-1) comes last; its default case
            // gives a zero-length segment at the origin.
            foreach (AnchorDirection dir in Enum.GetValues(typeof(AnchorDirection)))
            {
                Vector2 p0;
                Vector2 p1;

                switch (dir)
                {
                    case AnchorDirection.LeftBottom:
                        p0 = rect.leftBottom;
                        p1 = rect.leftCenter;
                        break;
                    case AnchorDirection.LeftTop:
                        p0 = rect.leftCenter;
                        p1 = rect.leftTop;
                        break;
                    case AnchorDirection.TopLeft:
                        p0 = rect.leftTop;
                        p1 = rect.topCenter;
                        break;
                    case AnchorDirection.TopRight:
                        p0 = rect.topCenter;
                        p1 = rect.rightTop;
                        break;
                    case AnchorDirection.RightTop:
                        p0 = rect.rightTop;
                        p1 = rect.rightCenter;
                        break;
                    case AnchorDirection.RightBottom:
                        p0 = rect.rightCenter;
                        p1 = rect.rightBottom;
                        break;
                    case AnchorDirection.BottomRight:
                        p0 = rect.rightBottom;
                        p1 = rect.bottomCenter;
                        break;
                    case AnchorDirection.BottomLeft:
                        p0 = rect.bottomCenter;
                        p1 = rect.leftBottom;
                        break;
                    default:
                        p0 = Vector2.zero;
                        p1 = Vector2.zero;
                        break;
                }

                // outCrossPos only receives the crossing point; the decision rests on the crossing
                // type alone.
                if (Vector2Ex.IntersectPoint(ref outCrossPos, ref p0, ref p1, ref cubeAnchorPos, ref style.anchorCenter) == CrossType.IntersectPoint)
                {
                    direction = dir;
                    break;
                }
            }
            // Still Unknown when no segment was crossed.
            return direction;
        }

        /// <summary>
        /// Angle for the frame line beside the triangle's left edge: perpendicular for left- and
        /// top-side directions and for Unknown, inversePerpendicular for right- and bottom-side
        /// directions.
        /// </summary>
        private float LeftRadian(AnchorDirection direction)
        {
            switch (direction)
            {
                case AnchorDirection.RightTop:
                case AnchorDirection.RightBottom:
                case AnchorDirection.BottomRight:
                case AnchorDirection.BottomLeft:
                    return inversePerpendicular;
                default:
                    return perpendicular;
            }
        }

        /// <summary>
        /// Counterpart of LeftRadian: for every direction it returns the other of the two angles,
        /// so the right edge's frame line is turned the opposite way.
        /// </summary>
        private float RightRadian(AnchorDirection direction)
        {
            switch (direction)
            {
                case AnchorDirection.RightTop:
                case AnchorDirection.RightBottom:
                case AnchorDirection.BottomRight:
                case AnchorDirection.BottomLeft:
                    return perpendicular;
                default:
                    return inversePerpendicular;
            }
        }
    }
}
