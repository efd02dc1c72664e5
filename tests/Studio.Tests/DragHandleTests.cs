using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Vallerio.SpaceMaker.Graphics;
using Xunit;
using RectTransform = UnityEngine.RectTransform;

namespace Studio.Tests
{
    /// <summary>
    /// Dragging a figure's handle with the pointer changes the figure: a ratio thumb, an anchor
    /// target, and the tailors and bend of a curved arrow.
    /// </summary>
    public class DragHandleTests : StudioTest
    {
        // A canvas at the origin (screen and world points coincide on an overlay canvas).
        static GameObject CanvasRoot()
        {
            var canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        static GameObject Sized(GameObject go, float width, float height)
        {
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        // A handle area covering its parent's rect, as the figure prefabs lay them out.
        static GameObject Cover(string name, GameObject parent)
        {
            var go = Ui(name, parent);
            var rt = (RectTransform)go.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return go;
        }

        static void At(float x, float y, Vector3 actual)
        {
            Assert.Equal(x, actual.x, 3);
            Assert.Equal(y, actual.y, 3);
        }

        static Vector2 Anchored(GameObject go) => ((RectTransform)go.transform).anchoredPosition;

        // A 200x100 triangle with a ratio handle over it whose thumb reports to the triangle.
        static RatioPropertyControl TriangleWithHandle(out TriangleGraphics triangle, out GameObject thumb)
        {
            var shape = Sized(Ui("Triangle", CanvasRoot()), 200, 100);
            var t = triangle = shape.AddComponent<TriangleGraphics>();
            var handle = Cover("Handle", shape);
            thumb = Sized(Ui("Thumb", handle), 10, 10);
            var moved = new UnityEvent<GameObject, Axis>();
            moved.AddListener((go, axis) => t.ProcessTopVectexRatio(go));
            var control = handle.AddComponent<RatioPropertyControl>().Set("thumb", thumb).Set("updateAnchorPosition", moved);
            triangle.Set("topVetexRatioControl", control);
            return control;
        }

        [Fact]
        public void RatioThumbDragMovesTheTriangleApex()
        {
            var control = TriangleWithHandle(out var triangle, out var thumb);
            bool released = false;
            control.OnRatioUpdate.AddListener(done => released = done);
            Host.Frame();

            EventSystem.Drag(thumb, new Vector2(0, 50), new Vector2(50, 50));
            Host.Frame();

            // The thumb at x 50 on a 200-wide figure is a ratio of 0.75: the apex moves there
            // and the rebuilt figure keeps the thumb on it.
            Assert.True(released);
            At(50, 50, triangle.canvasRenderer.GetMesh().vertices[1]);
            Assert.Equal(50, Anchored(thumb).x, 3);
        }

        [Fact]
        public void RatioThumbStopsAtTheRangeGivenEitherWay()
        {
            var control = TriangleWithHandle(out var triangle, out var thumb);
            // Half the width each side of the pivot, written high to low.
            control.Set("range", new Vector2(0.5f, -0.5f));
            Host.Frame();

            EventSystem.PointerDown(thumb, new Vector2(0, 0));
            EventSystem.PointerMove(new Vector2(90, 0), thumb);
            Assert.Equal(50, Anchored(thumb).x, 3);
            EventSystem.PointerMove(new Vector2(-90, 0), thumb);
            Assert.Equal(-50, Anchored(thumb).x, 3);
            EventSystem.PointerUp(thumb);
            Host.Frame();

            At(-50, 50, triangle.canvasRenderer.GetMesh().vertices[1]);
        }

        [Fact]
        public void DividerDragSplitsTheBoxLayout()
        {
            var canvas = CanvasRoot();
            var box = Sized(Ui("Box", canvas), 200, 400);
            var first = Cover("First", box);
            var second = Cover("Second", box);
            var divider = Cover("Divider", box);
            var thumb = Sized(Ui("Thumb", divider), 200, 8);
            var layout = box.AddComponent<MaintainBoxLayout>()
                .Set("firstLayoutObject", first).Set("secondLayoutObject", second)
                .Set("ratioControlObject", thumb).Set("canvas", canvas.GetComponent<Canvas>());
            var moved = new UnityEvent<GameObject, Axis>();
            moved.AddListener(layout.ProcessRatioUpdate);
            divider.AddComponent<RatioPropertyControl>().Set("thumb", thumb).Set("applyAxis", Axis.Y).Set("updateAnchorPosition", moved);
            ((RectTransform)first.transform).anchorMin = new Vector2(0f, 0.5f);
            Host.Frame();
            // Start puts the divider at the first pane's share: half of the 400-high box.
            Assert.Equal(0, Anchored(thumb).y, 3);

            EventSystem.Drag(thumb, new Vector2(0, 0), new Vector2(0, 100));

            // y 100 in a box from -200 to 200 is 0.75: the first pane takes the top quarter.
            Assert.Equal(100, Anchored(thumb).y, 3);
            Assert.Equal(new Vector2(0, 0.75f), ((RectTransform)first.transform).anchorMin);
            Assert.Equal(new Vector2(1, 1), ((RectTransform)first.transform).anchorMax);
            Assert.Equal(new Vector2(0, 0), ((RectTransform)second.transform).anchorMin);
            Assert.Equal(new Vector2(1, 0.75f), ((RectTransform)second.transform).anchorMax);
        }

        // A 200x100 anchor box with a target handle over it whose thumb reports to the box.
        static AnchorPropertyControl AnchorBoxWithHandle(out AnchorDrawerGraphics drawer, out GameObject target)
        {
            var panel = Sized(Ui("Panel", CanvasRoot()), 200, 100);
            var d = drawer = panel.AddComponent<AnchorDrawerGraphics>();
            drawer.AnchorSize = new Vector2(20, 20);
            var area = Cover("AnchorArea", panel);
            target = Sized(Ui("Target", area), 20, 20);
            var moved = new UnityEvent<GameObject>();
            moved.AddListener(go => d.UpdateAnchorPosition(go));
            return area.AddComponent<AnchorPropertyControl>().Set("thumb", target).Set("updateAnchorPosition", moved);
        }

        [Fact]
        public void AnchorTargetDragPointsTheBoxAtIt()
        {
            var control = AnchorBoxWithHandle(out var drawer, out var target);
            bool released = false;
            control.OnAnchorUpdate.AddListener(done => released = done);
            Host.Frame();

            EventSystem.Drag(target, new Vector2(0, 0), new Vector2(-40, -150));
            Host.Frame();
            var mesh = drawer.canvasRenderer.GetMesh();

            Assert.True(released);
            Assert.Equal(new Vector2(-40, -150), drawer.Offset);
            // Box and border (20 vertices), the round marker on the target, then the bar to it
            // from the middle of the bottom edge (it stops half its 1-unit width short).
            Assert.Equal(28, mesh.vertexCount);
            var v = mesh.vertices;
            At(-50, -160, v[20]);
            At(-30, -140, v[22]);
            Assert.Equal(-50, v[24].y, 3);
            Assert.Equal(-50, v[27].y, 3);
            Assert.Equal(0, (v[24].x + v[27].x) / 2, 3);
            Assert.True(Vector3.Distance(new Vector3(-40, -150, 0), (v[25] + v[26]) * 0.5f) <= 0.5f + 1e-4f);
        }

        [Fact]
        public void AnchorTargetKeepsItsScreenSpotWhenTheBoxMoves()
        {
            var control = AnchorBoxWithHandle(out var drawer, out var target);
            Host.Frame();
            EventSystem.Drag(target, new Vector2(0, 0), new Vector2(-40, -150));

            ((RectTransform)drawer.transform).anchoredPosition = new Vector2(30, 0);
            At(-10, -150, target.transform.position);
            control.OnPostResize();

            At(-40, -150, target.transform.position);
            Assert.Equal(new Vector2(-70, -150), drawer.Offset);
        }

        // A curved arrow's canvas: the tailors at its ends (each dragged by its own handle
        // area, whose release tells the layout) and the layout with its part objects.
        static CurvedLineArrowLayout CurvedArrow(out GameObject bottom, out GameObject top)
        {
            var canvas = Sized(CanvasRoot(), 1000, 1000);
            var tailors = Cover("Tailors", canvas);
            var bottomArea = Cover("BottomArea", tailors);
            var topArea = Cover("TopArea", tailors);
            bottom = Sized(Ui("Bottom", bottomArea), 10, 10);
            top = Sized(Ui("Top", topArea), 10, 10);
            tailors.AddComponent<TailorMeasure>().Set("bottomTailor", bottom).Set("topTailor", top);

            var arrow = Ui("Curved", canvas);
            var layout = arrow.AddComponent<CurvedLineArrowLayout>();
            layout.HandleCurvedObject = Ui("Bend", canvas);
            layout.HandleUIMeshObject = Ui("HandleLine", arrow);
            layout.EndUIMeshObject = Ui("EndLine", arrow);
            layout.StartUIMeshObject = Ui("StartLine", arrow);
            layout.HeadUIPositionObject = Ui("Head", arrow);
            layout.HeadUIMeshObject = Ui("HeadMesh", layout.HeadUIPositionObject);
            layout.StartTailorPosition = new Vector3(0, 0, 0);
            layout.EndTailorPosition = new Vector3(200, 100, 0);
            foreach (var area in new[] { bottomArea, topArea })
                area.AddComponent<AnchorPropertyControl>().Set("thumb", area.transform.GetChild(0).gameObject).OnAnchorUpdate.AddListener(layout.UpdateTailor);
            return layout;
        }

        static Vector2 Size(GameObject go) => ((RectTransform)go.transform).sizeDelta;

        [Fact]
        public void TailorDragReshapesTheCurvedArrow()
        {
            var layout = CurvedArrow(out var bottom, out var top);
            Host.Frame();
            // Start puts the tailors where the arrow was saved.
            At(200, 100, top.transform.position);

            EventSystem.Drag(top, new Vector2(200, 100), new Vector2(200, 300));

            // Start (0, 0) to end (200, 300) is taller than wide: an elbow with a vertical line
            // from the end, a horizontal line through the centre, and a vertical line down to
            // the head at the start, the start line tucked a quarter head width under the head.
            At(200, 300, layout.EndTailorPosition);
            At(100, 150, layout.HandleCurvedObject.transform.position);
            At(100, 150, layout.HandleUIMeshObject.transform.position);
            At(202.5f, 2.5f, Size(layout.HandleUIMeshObject));
            At(200, 225, layout.EndUIMeshObject.transform.position);
            At(2.5f, 150, Size(layout.EndUIMeshObject));
            At(0, 78.75f, layout.StartUIMeshObject.transform.position);
            At(2.5f, 142.5f, Size(layout.StartUIMeshObject));
            At(0, 0, layout.HeadUIPositionObject.transform.position);
            Assert.Equal(180, layout.HeadUIPositionObject.transform.eulerAngles.z, 3);
            At(15, 15, Size(layout.HeadUIMeshObject));
        }

        [Fact]
        public void BendHandleSlidesAcrossTheSpanUntilATailorMoves()
        {
            var layout = CurvedArrow(out var bottom, out var top);
            Host.Frame();
            EventSystem.Drag(top, new Vector2(200, 100), new Vector2(200, 300));

            // A vertical arrow's bend slides up and down only.
            layout.UpdateCurvedHandle(new Vector2(130, 200));

            At(100, 200, layout.HandleCurvedObject.transform.position);
            Assert.Equal(0, layout.HandlePivot.x, 3);
            Assert.Equal(50f / 300f, layout.HandlePivot.y, 3);
            At(200, 250, layout.EndUIMeshObject.transform.position);
            At(2.5f, 100, Size(layout.EndUIMeshObject));

            EventSystem.Drag(bottom, new Vector2(0, 0), new Vector2(0, -100));

            Assert.Equal(Vector2.zero, layout.HandlePivot);
            At(100, 100, layout.HandleCurvedObject.transform.position);
        }
    }
}
