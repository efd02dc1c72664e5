/*
 * Holds a figure rectangle's corners, edge midpoints and center, plus its size, as filled by
 * MeasureRect.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Graphics
{
    public class FigureRect
    {
        public Vector2 leftBottom;
        public Vector2 leftCenter;
        public Vector2 leftTop;

        public Vector2 topCenter;

        public Vector2 rightBottom;
        public Vector2 rightCenter;
        public Vector2 rightTop;

        public Vector2 bottomCenter;
        public Vector2 center;
        public Vector2 size;
    }
}
