using System.Linq;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Graphics;
using Xunit;
using RectTransform = UnityEngine.RectTransform;

namespace Studio.Tests
{
    /// <summary>
    /// The figure graphics fill the mesh for their rect and border settings when the canvas rebuilds them.
    /// </summary>
    public class FigureGraphicsTests : StudioTest
    {
        static readonly Color Fill = Color.red;
        static readonly Color Edge = Color.blue;

        // A UI object of the given size, pivot at its centre, on a canvas at the origin.
        static GameObject Shape(float width, float height)
        {
            var canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            var shape = Ui("Shape", canvas);
            ((RectTransform)shape.transform).sizeDelta = new Vector2(width, height);
            return shape;
        }

        // Sets a figure the way the importer does: its saved record processed on the object.
        static T Figure<T>(GameObject go, BorderFigureComponent record, float borderWidth = 0f, BorderMode mode = BorderMode.Outside) where T : BorderFigureGraphics
        {
            record.enable = true;
            record.maskable = true;
            record.raycastTarget = true;
            record.color = Fill;
            record.borderColor = Edge;
            record.borderWidth = borderWidth;
            record.borderMode = mode;
            record.Process(go);
            return go.GetComponent<T>();
        }

        // The mesh the canvas renderer holds after the frame's canvas update.
        static Mesh Drawn(Graphic graphic)
        {
            Host.Frame();
            return graphic.canvasRenderer.GetMesh();
        }

        static void At(float x, float y, Vector3 actual)
        {
            Assert.Equal(x, actual.x, 3);
            Assert.Equal(y, actual.y, 3);
        }

        // Distance of p from the line through a and b.
        static float Distance(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector2 d = b - a;
            Vector2 v = p - a;
            return Mathf.Abs(d.x * v.y - d.y * v.x) / d.magnitude;
        }

        static void Colored(Mesh mesh, Color color, int from, int count)
        {
            Assert.All(mesh.colors32.Skip(from).Take(count), c => Assert.Equal((Color32)color, c));
        }

        static Rect Box(float xMin, float yMin, float xMax, float yMax) => new Rect(xMin, yMin, xMax - xMin, yMax - yMin);

        // The bounds of count vertices from index from.
        static Rect Bounds(Mesh mesh, int from, int count)
        {
            var v = mesh.vertices.Skip(from).Take(count).ToArray();
            return Box(v.Min(p => p.x), v.Min(p => p.y), v.Max(p => p.x), v.Max(p => p.y));
        }

        [Fact]
        public void SquareFillsItsRectAroundThePivot()
        {
            var go = Shape(200, 100);
            ((RectTransform)go.transform).pivot = new Vector2(0.25f, 0.5f);

            var mesh = Drawn(Figure<SquareGraphics>(go, new SquareComponent()));

            Assert.Equal(new[] { 0, 2, 1, 3, 2, 0 }, mesh.triangles);
            var v = mesh.vertices;
            At(-50, -50, v[0]);
            At(150, -50, v[1]);
            At(150, 50, v[2]);
            At(-50, 50, v[3]);
            Colored(mesh, Fill, 0, 4);
        }

        // Outside keeps the fill on the rect and puts the band outside it, Inside shrinks the
        // fill and keeps the band's outer edge on the rect, Boundary centres the band on it.
        [Theory]
        [InlineData(BorderMode.Outside, 0f, 10f)]
        [InlineData(BorderMode.Inside, -10f, 0f)]
        [InlineData(BorderMode.Boundary, -5f, 5f)]
        public void BorderModePlacesTheBandAroundTheRect(BorderMode mode, float fillGrowth, float borderGrowth)
        {
            var square = Figure<SquareGraphics>(Shape(200, 100), new SquareComponent(), 10f, mode);

            var mesh = Drawn(square);

            // Four border quads, then the fill quad on top.
            Assert.Equal(20, mesh.vertexCount);
            Assert.Equal(30, mesh.triangles.Length);
            Colored(mesh, Edge, 0, 16);
            Colored(mesh, Fill, 16, 4);
            Assert.Equal(Box(-100 - borderGrowth, -50 - borderGrowth, 100 + borderGrowth, 50 + borderGrowth), Bounds(mesh, 0, 16));
            Assert.Equal(Box(-100 - fillGrowth, -50 - fillGrowth, 100 + fillGrowth, 50 + fillGrowth), Bounds(mesh, 16, 4));
        }

        [Fact]
        public void BorderSettingsRedrawTheBand()
        {
            var square = Figure<SquareGraphics>(Shape(200, 100), new SquareComponent(), 10f);
            Drawn(square);

            square.BorderColor = Color.green;
            Colored(Drawn(square), Color.green, 0, 16);

            square.BorderWidth = 4f;
            Assert.Equal(Box(-104, -54, 104, 54), Bounds(Drawn(square), 0, 16));
        }

        [Fact]
        public void TriangleApexFollowsTheRatioAndTheBorderRunsOutside()
        {
            var record = new TriangleComponent { topVetexRatio = 0.25f };
            var mesh = Drawn(Figure<TriangleGraphics>(Shape(200, 100), record, 10f, BorderMode.Outside));

            // Three border quads (left side, right side, base), then the fill triangle.
            Assert.Equal(15, mesh.vertexCount);
            Assert.Equal(21, mesh.triangles.Length);
            Colored(mesh, Edge, 0, 12);
            Colored(mesh, Fill, 12, 3);
            var v = mesh.vertices;
            At(-100, -50, v[12]);
            At(-50, 50, v[13]);
            At(100, -50, v[14]);

            Vector3 leftBottom = v[12], top = v[13], rightBottom = v[14];
            Vector3 leftBottomBorder = v[0], topBorder = v[1], rightBottomBorder = v[4];
            Assert.Equal(-60, leftBottomBorder.y, 3);
            Assert.Equal(-60, rightBottomBorder.y, 3);
            Assert.Equal(10, Distance(leftBottomBorder, leftBottom, top), 3);
            Assert.Equal(10, Distance(topBorder, leftBottom, top), 3);
            Assert.Equal(10, Distance(topBorder, rightBottom, top), 3);
            Assert.Equal(10, Distance(rightBottomBorder, rightBottom, top), 3);
            Assert.True(leftBottomBorder.x < -100 && rightBottomBorder.x > 100 && topBorder.y > 50);
        }

        [Fact]
        public void OvalArcLiesOnTheEllipseWithTheBandInside()
        {
            var record = new OvalComponent { startAngle = 90f, endAngle = 360f };
            var mesh = Drawn(Figure<OvalGraphics>(Shape(200, 100), record, 10f, BorderMode.Inside));

            // 270 degrees in 5 degree steps: a strip of 55 inner/outer pairs, then a fan of the
            // centre and 55 rim points.
            Assert.Equal(110 + 56, mesh.vertexCount);
            Assert.Equal((108 + 54) * 3, mesh.triangles.Length);
            Colored(mesh, Edge, 0, 110);
            Colored(mesh, Fill, 110, 56);
            var v = mesh.vertices;
            At(0, 50, v[1]);
            At(100, 0, v[109]);
            At(0, 0, v[110]);
            for (int i = 0; i < 55; i++)
            {
                Vector3 inner = v[2 * i], outer = v[2 * i + 1];
                Assert.Equal(1f, outer.x * outer.x / 10000f + outer.y * outer.y / 2500f, 3);
                Assert.Equal(10f, Vector3.Distance(inner, outer), 3);
                Assert.True(inner.magnitude < outer.magnitude);
                At(inner.x, inner.y, v[111 + i]);
            }
        }

        [Fact]
        public void ParallelogramSlantsByTheRatioAndTheFillShrinksInside()
        {
            var record = new ParallelogramComponent { topVetexRatio = 0.25f };
            var mesh = Drawn(Figure<ParallelogramGraphics>(Shape(200, 100), record, 8f, BorderMode.Inside));

            // Four border quads, then the fill quad (left bottom, left top, right top, right bottom).
            Assert.Equal(20, mesh.vertexCount);
            Colored(mesh, Edge, 0, 16);
            Colored(mesh, Fill, 16, 4);
            var v = mesh.vertices;
            At(-100, -50, v[0]);
            At(-50, 50, v[1]);
            At(50, -50, v[4]);
            At(100, 50, v[5]);

            Vector3 leftBottom = v[0], leftTop = v[1], rightBottom = v[4], rightTop = v[5];
            Assert.Equal(-42, v[16].y, 3);
            Assert.Equal(42, v[18].y, 3);
            Assert.Equal(8, Distance(v[16], leftBottom, leftTop), 3);
            Assert.Equal(8, Distance(v[17], leftBottom, leftTop), 3);
            Assert.Equal(8, Distance(v[18], rightBottom, rightTop), 3);
            Assert.Equal(8, Distance(v[19], rightBottom, rightTop), 3);
            Assert.True(v[16].x > -100 && v[18].x < 100);
        }

        [Fact]
        public void TrapezoidNarrowsTheTopAndCentresTheBandOnTheEdge()
        {
            var record = new TrapezoidComponent { topVetexRatio = 0.25f };
            var mesh = Drawn(Figure<TrapezoidGraphics>(Shape(200, 100), record, 8f, BorderMode.Boundary));

            Assert.Equal(20, mesh.vertexCount);
            Colored(mesh, Edge, 0, 16);
            Colored(mesh, Fill, 16, 4);
            var v = mesh.vertices;
            // The trapezoid itself: bottom corners at the rect, top corners a quarter width in.
            Vector3 leftBottom = new Vector2(-100, -50), leftTop = new Vector2(-50, 50);
            Vector3 rightTop = new Vector2(50, 50), rightBottom = new Vector2(100, -50);
            Vector3[] fill = { v[16], v[17], v[18], v[19] };
            Vector3[] border = { v[0], v[1], v[5], v[4] };
            Assert.Equal(new[] { -46f, 46f, 46f, -46f }, fill.Select(p => Mathf.Round(p.y * 1000) / 1000));
            Assert.Equal(new[] { -54f, 54f, 54f, -54f }, border.Select(p => Mathf.Round(p.y * 1000) / 1000));
            foreach (var p in new[] { fill[0], fill[1], border[0], border[1] })
                Assert.Equal(4, Distance(p, leftBottom, leftTop), 3);
            foreach (var p in new[] { fill[2], fill[3], border[2], border[3] })
                Assert.Equal(4, Distance(p, rightBottom, rightTop), 3);
            Assert.True(fill[0].x > -100 && border[0].x < -100 && fill[2].x < 50 && border[2].x > 50);
        }

        [Fact]
        public void ThickArrowHasHeadAndShaftWithTheBandOutside()
        {
            var record = new ThickArrowsComponent { arrowRatio = 0.7f, thicknessRatio = 0.5f };
            var mesh = Drawn(Figure<ThickArrowsGraphics>(Shape(200, 100), record, 4f, BorderMode.Outside));

            // Seven border quads, then the head triangle and the shaft quad.
            Assert.Equal(35, mesh.vertexCount);
            Assert.Equal((14 + 1 + 2) * 3, mesh.triangles.Length);
            Colored(mesh, Edge, 0, 28);
            Colored(mesh, Fill, 28, 7);
            var v = mesh.vertices;
            At(40, -50, v[28]);
            At(40, 50, v[29]);
            At(100, 0, v[30]);
            At(-100, -25, v[31]);
            At(-100, 25, v[32]);
            At(40, 25, v[33]);
            At(40, -25, v[34]);

            // Shaft border corners 4 outside the shaft; the head's base line moved 4 left.
            At(-104, -29, v[12]);
            At(-104, 29, v[17]);
            At(36, 29, v[22]);
            At(36, -29, v[9]);
            Vector3 headTop = v[1], headTip = v[2];
            Assert.Equal(36, headTop.x, 3);
            Assert.Equal(4, Distance(headTop, v[29], v[30]), 3);
            Assert.Equal(4, Distance(headTip, v[29], v[30]), 3);
            Assert.Equal(4, Distance(headTip, v[28], v[30]), 3);
            Assert.True(headTip.x > 100);
        }

        [Fact]
        public void LineArrowRunsBetweenItsTailors()
        {
            var canvas = Ui("Arrow", null);
            canvas.AddComponent<Canvas>();
            var tailors = Ui("Tailors", canvas);
            var bottom = Ui("Bottom", tailors);
            var top = Ui("Top", tailors);
            tailors.AddComponent<TailorMeasure>().Set("bottomTailor", bottom).Set("topTailor", top);
            var arrow = Ui("Line", canvas).AddComponent<LineArrowGraphics>();
            arrow.color = Fill;
            arrow.StartTailorPosition = new Vector3(0, 0, 0);
            arrow.EndTailorPosition = new Vector3(60, 80, 0);
            Host.Frame();

            // What a tailor's drag calls when it is released.
            arrow.UpdateTailor();
            var mesh = Drawn(arrow);

            // The arrow is shaft-wide (thickness 1 x 2.5) and as long as the tailors are apart.
            Assert.Equal(new Vector2(2.5f, 100f), ((RectTransform)arrow.transform).sizeDelta);
            // Head triangle (15 wide, tip at the top centre), then the shaft down to the bottom.
            Assert.Equal(7, mesh.vertexCount);
            Colored(mesh, Fill, 0, 7);
            var v = mesh.vertices;
            At(-7.5f, 35, v[0]);
            At(7.5f, 35, v[1]);
            At(0, 50, v[2]);
            At(-1.25f, -50, v[3]);
            At(1.25f, 35, v[5]);
            var tip = arrow.transform.TransformPoint(v[2]);
            var tail = arrow.transform.TransformPoint((v[3] + v[4]) * 0.5f);
            At(60, 80, tip);
            At(0, 0, tail);
            // The saved tailor positions still name the tailors they were placed on.
            At(0, 0, arrow.StartTailorPosition);
            At(60, 80, arrow.EndTailorPosition);
        }

        [Fact]
        public void AnchorDrawerBoxPointsItsNotchAtTheTarget()
        {
            var drawer = Shape(200, 100).AddComponent<AnchorDrawerGraphics>();
            drawer.color = Fill;
            drawer.BorderColor = Edge;
            drawer.BorderWidth = 6f;
            drawer.Shape = AnchorShape.Triangle;
            drawer.Offset = new Vector2(-40, -150);

            var mesh = Drawn(drawer);

            // Fill box, left, right and top border, the bottom border split around the notch,
            // then the notch and its two border sides.
            Assert.Equal(35, mesh.vertexCount);
            Colored(mesh, Fill, 0, 4);
            Colored(mesh, Edge, 4, 20);
            Colored(mesh, Fill, 24, 3);
            Colored(mesh, Edge, 27, 8);
            var v = mesh.vertices;
            At(-100, -50, v[0]);
            At(100, 50, v[2]);
            Assert.Equal(Box(-106, -56, 106, 56), Bounds(mesh, 4, 12));
            // The target is below the left half of the bottom edge: the notch stands on the
            // middle of that half, a quarter of the width wide, its tip on the target.
            At(-75, -50, v[24]);
            At(-40, -150, v[25]);
            At(-25, -50, v[26]);
            Vector3 tipBorder = v[28];
            Assert.Equal(6, Distance(tipBorder, v[24], v[25]), 3);
            Assert.Equal(6, Distance(tipBorder, v[26], v[25]), 3);
            Assert.True(tipBorder.y < -150);
            // The bottom border leaves a gap where the notch meets it.
            Assert.Equal(-50, v[19].y, 3);
            Assert.Equal(-50, v[20].y, 3);
            Assert.True(v[19].x < -75 && v[20].x > -25);
        }

        [Fact]
        public void TextureSitsOnTheChosenEdgeAndOnlyItCatchesClicks()
        {
            var texture = Shape(200, 100).AddComponent<TextureGraphics>();
            texture.color = Fill;
            texture.Size = new Vector2(20, 10);
            texture.PositionDirection = Direction.up;
            texture.Offset = new Vector2(0, -10);

            var mesh = Drawn(texture);

            Assert.Equal(4, mesh.vertexCount);
            Assert.Equal(Box(-10, 35, 10, 45), Bounds(mesh, 0, 4));
            Assert.Equal(new Vector4(90, 85, 90, 5), texture.raycastPadding);
        }

        // A mesh effect such as a UI package adds: lifts every vertex by 5.
        public class Lift : MonoBehaviour, IMeshModifier
        {
            public void ModifyMesh(Mesh mesh)
            {
            }

            public void ModifyMesh(VertexHelper vh)
            {
                var vertex = new UIVertex();
                for (int i = 0; i < vh.currentVertCount; i++)
                {
                    vh.PopulateUIVertex(ref vertex, i);
                    vertex.position += new Vector3(0, 5, 0);
                    vh.SetUIVertex(vertex, i);
                }
            }
        }

        [Theory]
        [InlineData(typeof(ImageGraphics))]
        [InlineData(typeof(RawImageGraphics))]
        [InlineData(typeof(SymbolGraphics))]
        public void ImageKindsRunTheirMeshModifiers(System.Type kind)
        {
            var go = Shape(200, 100);
            var graphic = (Graphic)go.AddComponent(kind);
            go.AddComponent<Lift>();

            var mesh = Drawn(graphic);

            Assert.Equal(4, mesh.vertexCount);
            Assert.Equal(Box(-100, -45, 100, 55), Bounds(mesh, 0, 4));
        }
    }
}
