/*
 * Holds a triangle's corner positions, their border counterparts and a top adjustment vector, all
 * as 2D vectors.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Graphics
{
    public struct TriangleStyle
    {
        public Vector2 adjustTop;
        public Vector2 leftBottomPos;
        public Vector2 rightBottomPos;
        public Vector2 topPos;
        public Vector2 leftBottomBorderPos;
        public Vector2 rightBottomBorderPos;
        public Vector2 topBorderPos;
    }
}
