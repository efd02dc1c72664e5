/*
 * Base mesh builder for UI figures. UpdateGeometry is replaced by a routine that fills one shared
 * static VertexHelper through the subclass's OnPopulateMesh, lets every IMeshModifier on the
 * object change it, and sends the result to the CanvasRenderer. Subclasses call MeasureRect to get
 * the pixel-adjusted corners, edge midpoints, center and size. They then use the AddQuad, AddRect
 * and AddTriangle helpers, or the oval helpers FillInside and FillEdge, which read an OvalStyle.
 * Every helper indexes its triangles from vh.currentVertCount, so several calls can be combined in
 * one mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Graphics
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class FigureGraphics : MaskableGraphic
    {
        /// <summary>
        /// Shared by every FigureGraphics instance; OnPopulateMesh implementations must clear it
        /// first, as OvalGraphics does, or vertices from the previous figure remain.
        /// </summary>
        internal static readonly VertexHelper thisVertexHelper = new VertexHelper();
        /// <summary>
        /// A quarter turn (π/2) and, below, a three-quarter turn (3π/2), in radians.
        /// </summary>
        public const float perpendicular = Mathf.PI / 2;
        public const float inversePerpendicular = perpendicular + Mathf.PI;

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            // A size change moves every vertex derived from the rect, so the mesh is rebuilt.
            SetVerticesDirty();
            SetMaterialDirty();
        }

        protected override void UpdateGeometry()
        {
            CustomMeshGeneration();
        }

        private void CustomMeshGeneration()
        {
            // A missing rect, or one with zero width or height, yields an empty mesh; the
            // modifiers below still run on it.
            if (null == rectTransform || rectTransform.rect.width == 0f || rectTransform.rect.height == 0f)
            {
                thisVertexHelper.Clear();
            }
            else
            {
                OnPopulateMesh(thisVertexHelper);
            }

            // A pooled list avoids an allocation on every rebuild; it is returned to the pool
            // after the loop.
            var components = CollectionPool<List<Component>, Component>.Get();
            GetComponents(typeof(IMeshModifier), components);

            for (var i = 0; i < components.Count; i++)
            {
                (components[i] as IMeshModifier)?.ModifyMesh(thisVertexHelper);
            }

            CollectionPool<List<Component>, Component>.Release(components);

            // FillMesh writes the helper's vertices into Graphic's workerMesh, which is then set
            // on the CanvasRenderer.
            thisVertexHelper.FillMesh(workerMesh);
            canvasRenderer.SetMesh(workerMesh);
        }

        /// <summary>
        /// inOut.x moves each rim point along its direction from the center for the fill edge
        /// (negative is inward), and inOut.y does the same for the border's outer edge; unit is the
        /// segment count and deltaRadians the angle of one segment.
        /// </summary>
        public struct OvalStyle
        {
            public Vector2 center;
            public Vector2 radius;
            public Vector2 inOut;
            public int unit;
            public float startRadians;
            public float deltaRadians;
        }

        protected FigureRect MeasureRect()
        {
            Rect rtRect = GetPixelAdjustedRect();
            // Packs the rect as (xMin, yMin, xMax, yMax); a 100×50 rect at (-50,-25) gives
            // (-50,-25,50,25) and a center of (0,0).
            Vector4 rect = new Vector4(rtRect.x, rtRect.y, rtRect.x + rtRect.width, rtRect.y + rtRect.height);

            return new FigureRect()
            {
                leftBottom = new Vector2(rect.x, rect.y),
                leftCenter = new Vector2(rect.x, (rect.y + rect.w) * 0.5f),
                leftTop = new Vector2(rect.x, rect.w),

                topCenter = new Vector2((rect.x + rect.z) * 0.5f, rect.w),

                rightBottom = new Vector2(rect.z, rect.y),
                rightCenter = new Vector2(rect.z, (rect.y + rect.w) * 0.5f),
                rightTop = new Vector2(rect.z, rect.w),

                bottomCenter = new Vector2((rect.x + rect.z) * 0.5f, rect.y),
                center = new Vector2(rect.x + rect.z, rect.y + rect.w) * 0.5f,
                size = new Vector2(rtRect.width, rtRect.height)
            };
        }

        protected void AddQuad(VertexHelper vh, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, Color color, Vector2? uv0 = null, Vector2? uv1 = null, Vector2? uv2 = null, Vector2? uv3 = null)
        {
            AddQuad(vh, ref p1, ref p2, ref p3, ref p4, ref color, uv0, uv1, uv2, uv3);
        }

        protected void AddQuad(VertexHelper vh, ref Vector2 p1, ref Vector2 p2, ref Vector2 p3, ref Vector2 p4, ref Color color, Vector2? uv0 = null, Vector2? uv1 = null, Vector2? uv2 = null, Vector2? uv3 = null)
        {
            // One vertex value is reused for all four AddVert calls, so a corner whose uv is
            // omitted keeps the previous corner's uv0, which starts as zero.
            UIVertex vertex = new UIVertex() { color = color };

            int index = vh.currentVertCount;
            vertex.position = p1;

            if (uv0 != null)
            {
                vertex.uv0 = uv0.Value;
            }
            vh.AddVert(vertex);
            vertex.position = p2;

            if (uv1 != null)
            {
                vertex.uv0 = uv1.Value;
            }
            vh.AddVert(vertex);

            vertex.position = p3;
            if (uv2 != null)
            {
                vertex.uv0 = uv2.Value;
            }
            vh.AddVert(vertex);

            vertex.position = p4;
            if (uv3 != null)
            {
                vertex.uv0 = uv3.Value;
            }
            vh.AddVert(vertex);

            // Triangles (0,2,1) and (3,2,0) split the quad along the p1–p3 diagonal, so p1 to p4
            // must go around the perimeter.
            vh.AddTriangle(index, index + 2, index + 1);
            vh.AddTriangle(index + 3, index + 2, index);
        }

        protected void AddRect(VertexHelper vh, Vector2 corner1, Vector2 corner2, Color color, Vector2? uv1 = null, Vector2? uv2 = null)
        {
            AddRect(vh, ref corner1, ref corner2, ref color, uv1, uv2);
        }

        protected void AddRect(VertexHelper vh, ref Vector2 corner1, ref Vector2 corner2, ref Color color, Vector2? uv0 = null, Vector2? uv1 = null)
        {
            UIVertex vertex = new UIVertex() { color = color };

            int index = vh.currentVertCount;
            vertex.position = corner1;

            // UVs are applied only when both corners are given; the other two corners then take
            // mixed coordinates so the texture spans the rectangle.
            if (uv0 != null && uv1 != null)
            {
                vertex.uv0 = uv0.Value;
            }
            vh.AddVert(vertex);
            // The corners go corner1, (x2,y1), corner2, (x1,y2), giving the same winding as
            // AddQuad.
            vertex.position = new Vector2(corner2.x, corner1.y);

            if (uv0 != null && uv1 != null)
            {
                vertex.uv0 = new Vector2(uv1.Value.x, uv0.Value.y);
            }
            vh.AddVert(vertex);

            vertex.position = corner2;
            if (uv0 != null && uv1 != null)
            {
                vertex.uv0 = uv1.Value;
            }
            vh.AddVert(vertex);

            vertex.position = new Vector2(corner1.x, corner2.y);
            if (uv0 != null && uv1 != null)
            {
                vertex.uv0 = new Vector2(uv0.Value.x, uv1.Value.y);
            }
            vh.AddVert(vertex);

            vh.AddTriangle(index, index + 2, index + 1);
            vh.AddTriangle(index + 3, index + 2, index);
        }

        protected void AddTriangle(VertexHelper vh, Vector2 p1, Vector2 p2, Vector2 p3, Color color, Vector2? uv0 = null, Vector2? uv1 = null, Vector2? uv2 = null)
        {
            AddTriangle(vh, ref p1, ref p2, ref p3, ref color, uv0, uv1, uv2);
        }

        protected void AddTriangle(VertexHelper vh, ref Vector2 p1, ref Vector2 p2, ref Vector2 p3, ref Color color, Vector2? uv0 = null, Vector2? uv1 = null, Vector2? uv2 = null)
        {
            UIVertex vertex = new UIVertex() { color = color };

            int index = vh.currentVertCount;
            vertex.position = p1;

            if (uv0 != null)
            {
                vertex.uv0 = uv0.Value;
            }
            vh.AddVert(vertex);
            vertex.position = p2;

            if (uv1 != null)
            {
                vertex.uv0 = uv1.Value;
            }
            vh.AddVert(vertex);

            vertex.position = p3;
            if (uv2 != null)
            {
                vertex.uv0 = uv2.Value;
            }
            vh.AddVert(vertex);

            vh.AddTriangle(index, index + 1, index + 2);
        }

        /// <summary>
        /// Builds a triangle fan from a center vertex, the start rim point and unit more rim
        /// points; each new rim point forms a triangle with the previous one and the center, so
        /// unit 72 adds 74 vertices and 72 triangles.
        /// </summary>
        protected void FillInside(VertexHelper vh, ref OvalStyle style, ref Color color)
        {
            vh.AddVert(style.center, color, Vector2.zero);

            Vector2 p = style.center.Rotate(style.radius.x, style.radius.y, style.startRadians);
            if (style.inOut.x != 0)
            {
                // Moves the rim point a fixed distance inOut.x along its direction from the
                // center, so a negative value shrinks the fill to leave room for the border.
                p += (p - style.center).normalized * style.inOut.x;
            }

            vh.AddVert(p, color, Vector2.zero);

            // start is the center vertex's index, and current is the index the next rim point will
            // get.
            int start = vh.currentVertCount - 2;
            int current = vh.currentVertCount;

            for (int i = 1; i <= style.unit; i++)
            {
                float radian = style.startRadians + i * style.deltaRadians;
                p = style.center.Rotate(style.radius.x, style.radius.y, radian);
                // Inner Circle
                if (style.inOut.x != 0)
                {
                    p += (p - style.center).normalized * style.inOut.x;
                }

                vh.AddVert(p, color, Vector2.zero);
                vh.AddTriangle(current, current - 1, start);

                ++current;
            }
        }

        /// <summary>
        /// Builds a strip between an inner ring offset by inOut.x and an outer ring offset by
        /// inOut.y. It adds an inner/outer pair at each step and joins it to the previous pair with
        /// two triangles, so unit 72 gives 146 vertices and 144 triangles.
        /// </summary>
        protected void FillEdge(VertexHelper vh, ref OvalStyle style, ref Color color)
        {
            Vector2 p = style.center.Rotate(style.radius.x, style.radius.y, style.startRadians);
            Vector2 direction = (p - style.center).normalized;
            Vector2 pInner = p + direction * style.inOut.x;
            Vector2 pOuter = p + direction * style.inOut.y;
            vh.AddVert(pInner, color, Vector2.zero);
            vh.AddVert(pOuter, color, Vector2.zero);

            int start = vh.currentVertCount - 2;

            for (int i = 1; i <= style.unit; i++)
            {
                float radian = style.startRadians + i * style.deltaRadians;
                p = style.center.Rotate(style.radius.x, style.radius.y, radian);
                direction = (p - style.center).normalized;
                pInner = p + direction * style.inOut.x;
                pOuter = p + direction * style.inOut.y;
                vh.AddVert(pInner, color, Vector2.zero);
                vh.AddVert(pOuter, color, Vector2.zero);

                // start and start+1 are the previous inner/outer pair, and start+2 and start+3 are
                // the new pair.
                vh.AddTriangle(start, start + 3, start + 1);
                vh.AddTriangle(start + 2, start + 3, start);

                start += 2;
            }
        }
    }
}
