/*
 * Draws one textured rectangle inside the measured rect: its anchor is an edge midpoint or the
 * rect centre picked by direction, offset moves it from there, and size gives its extent. Each
 * property setter marks the vertices dirty, so OnPopulateMesh recomputes the anchor, the corners
 * and, for a raycast target, the padding that shrinks the hit area to the drawn rectangle. With no
 * sprite the white texture is drawn.
 */
using Vallerio.SpaceMaker.Authoring;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Graphics
{
    public class TextureGraphics : FigureGraphics
    {
        [SerializeField]
        private Sprite sprite;

        [SerializeField]
        private Vector2 offset = Vector2.zero;

        [SerializeField]
        private Vector2 size = Vector2.one;

        [SerializeField]
        private Direction direction;

        public Sprite Sprite
        {
            get
            {
                return sprite;
            }
            set
            {
                sprite = value;
                SetVerticesDirty();
            }
        }

        public Direction PositionDirection
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
                SetVerticesDirty();
            }
        }

        public Vector2 Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
                SetVerticesDirty();
            }
        }

        public Vector2 Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                SetVerticesDirty();
            }
        }

        public override Texture mainTexture
        {
            get
            {
                return sprite != null ? sprite.texture : Graphic.s_WhiteTexture;
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var rect = MeasureRect();
            MeasurePrepare(rect, out var style);
            MeasureStyle(rect, ref style);
            DrawFigure(vh, ref style, color);

            // Padding is reset for a non-target so a value from an earlier rebuild does not stay.
            if (raycastTarget)
            {
                UpdateRaycastRect(rect, ref style);
            }
            else
            {
                raycastPadding = Vector2.zero;
            }
        }

        private void MeasurePrepare(FigureRect rect, out TextureStyle style)
        {
            // scalar is the sign of each size component, 1 or -1 (1 for zero), and flips offset
            // and size in MeasureStyle.
            style = new TextureStyle()
            {
                scalar = new Vector2(Mathf.Sign(rect.size.x), Mathf.Sign(rect.size.y)),
            };

            // Edges are chosen by where they lie, so up is the edge with the larger y even when
            // the rect is mirrored: with a negative height the bottom-named corners are the higher
            // ones. Any other direction anchors at the rect centre.
            switch (direction)
            {
                case Direction.up:
                    style.directionCenter = style.scalar.y > 0 ? (rect.leftTop + rect.rightTop) * 0.5f : (rect.leftBottom + rect.rightBottom) * 0.5f;
                    break;
                case Direction.bottom:
                    style.directionCenter = style.scalar.y > 0 ? (rect.leftBottom + rect.rightBottom) * 0.5f : (rect.leftTop + rect.rightTop) * 0.5f;
                    break;
                case Direction.left:
                    style.directionCenter = style.scalar.x > 0 ? (rect.leftTop + rect.leftBottom) * 0.5f : (rect.rightTop + rect.rightBottom) * 0.5f;
                    break;
                case Direction.right:
                    style.directionCenter = style.scalar.x > 0 ? (rect.rightTop + rect.rightBottom) * 0.5f : (rect.leftTop + rect.leftBottom) * 0.5f;
                    break;
                default:
                    style.directionCenter = rect.center;
                    break;
            }
        }

        /// <summary>
        /// Example: rect from (0,0) to (100,50), direction bottom, offset (0,10) and size (40,20)
        /// give anchor (50,0) and corners (30,0) and (70,20), so the picture rests on the bottom
        /// edge.
        /// </summary>
        private void MeasureStyle(FigureRect rect, ref TextureStyle style)
        {
            // The scalar is applied to the offset and size, not to the anchor point. On a flipped
            // axis the offset and size are mirrored around the anchor.
            style.leftBottomPos = style.directionCenter + (offset + (size * -0.5f)) * style.scalar;
            style.rightTopPos = style.directionCenter + (offset + (size * 0.5f)) * style.scalar;
        }

        private void DrawFigure(VertexHelper vh, ref TextureStyle style, Color color)
        {
            // UVs run from 0 to 1, so the whole texture is stretched over the rectangle.
            AddRect(vh, ref style.leftBottomPos, ref style.rightTopPos, ref color, Vector2.zero, Vector2.one);
        }

        /// <summary>
        /// Distances from each rect edge to the drawn rectangle, in raycastPadding's left, bottom,
        /// right, top order; positive values shrink the hit area. Example: rect x 0 to 100 and
        /// drawn x 30 to 70 give 30 on each side.
        /// </summary>
        private void UpdateRaycastRect(FigureRect rect, ref TextureStyle style)
        {
            var left = style.leftBottomPos.x - rect.leftTop.x;
            var right = rect.rightTop.x - style.rightTopPos.x;
            var bottom = style.leftBottomPos.y - rect.leftBottom.y;
            var top = rect.leftTop.y - style.rightTopPos.y;
            raycastPadding = new Vector4(left, bottom, right, top);
        }

        /// <summary>
        /// Sign, anchor point and the two drawn corners for one rebuild.
        /// </summary>
        public struct TextureStyle
        {
            public Vector2 scalar;
            public Vector2 directionCenter;

            public Vector2 leftBottomPos;
            public Vector2 rightTopPos;
        }
    }
}
