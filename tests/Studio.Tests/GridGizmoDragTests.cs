using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The grid scene's gizmo as the start builds it: a click puts it on a piece, and the user's drag of a handle on
    /// the grid view (ScreenInputTrigger) moves, scales or turns the piece.
    /// </summary>
    public class GridGizmoDragTests : StudioTest
    {
        const string UI = "UIBehaviour/";

        readonly Player player = new Player(TextWriter.Null);

        public override void Dispose()
        {
            player.Dispose();
            base.Dispose();
        }

        static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        // A piece dropped on the default grid at (2, 0, 2), then clicked with the gizmo type of toggle n.
        Transform Selected(int toggle)
        {
            player.Load("SceneControllerBehaviour");
            player.Click(UI + "tempCreateGridUIButton");
            player.Click(UI + "GridCreatorUI/createBtn");
            player.Click(UI + "tempLoadButton");
            player.Click(UI + "ObjectListUIBehaviour/horizontalPanel/buttonPrefab(Clone)#0");
            var drop = Screen(new Vector3(2f, 0.25f, 2f));
            player.Click(string.Format(CultureInfo.InvariantCulture, "ScreenInputTrigger @{0},{1}", drop.x, drop.y));
            player.Click(UI + "GizmoControl/toggles " + toggle);
            player.Click("ScreenInputTrigger @SceneControllerBehaviour/droppedObject/Base_furniturePerfabs 0");
            return player.Find("SceneControllerBehaviour/droppedObject/Base_furniturePerfabs 0").transform;
        }

        Transform Handle(string path) => player.Find("GizmoBehaviour/" + path).transform;

        // The user's drag on the grid view: the mouse moved onto the handle, pressed, moved through the world points'
        // screen points (the first past the drag threshold, where the drag takes hold) and released, a frame each.
        void Drag(Transform handle, params Vector3[] through)
        {
            var view = player.Find("ScreenInputTrigger");
            StudioScene.InFrame(() => EventSystem.PointerMove(Screen(handle.position), view));
            StudioScene.InFrame(() => EventSystem.PointerDown(view, Screen(handle.position)));
            foreach (var point in through)
                StudioScene.InFrame(() => EventSystem.PointerMove(Screen(point), view));
            StudioScene.InFrame(() => EventSystem.PointerUp(view));
            player.Frames(10);
        }

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);

        [Fact]
        public void DraggingThePositionHandleMovesThePieceAlongItsAxisAndTheGizmoFollows()
        {
            var piece = Selected(1);
            var gizmo = player.Find("GizmoBehaviour");
            var selector = gizmo.GetComponent<GizmoSelector>();

            // The drag takes hold 0.5 m beyond the x handle and ends 2 m further: the piece moves 2 m along x.
            Drag(Handle("positionGizmo/xAxis"), new Vector3(4f, 0f, 2f), new Vector3(6f, 0f, 2f));
            Near(new Vector3(4f, 0f, 2f), piece.position);
            Near(piece.position, gizmo.transform.position);
            // The handle under the mouse tints its axis.
            Assert.Equal(StudioScene.Get<Color>(selector, "hoverColor"), StudioScene.Get<Material>(selector, "xAxisMaterial").color);
            Assert.Equal(Color.green, StudioScene.Get<Material>(selector, "yAxisMaterial").color);

            // Up the y handle 1 m, the mouse straying towards the back: the piece rises 1 m and nothing else.
            Drag(Handle("positionGizmo/yAxis"), new Vector3(4f, 2f, 2f), new Vector3(4f, 3f, 2.5f));
            Near(new Vector3(4f, 1f, 2f), piece.position);
        }

        [Fact]
        public void DraggingScaleAndRotationHandlesScalesAndTurnsThePiece()
        {
            var piece = Selected(2);
            var gizmo = player.Find("GizmoBehaviour");

            // The x handle dragged 2 m outwards: the piece is 2 m wider, where it stood.
            Drag(Handle("scaleGizmo/xAxis"), new Vector3(4f, 0f, 2f), new Vector3(6f, 0f, 2f));
            Near(new Vector3(3f, 1f, 1f), piece.localScale);
            Near(new Vector3(2f, 0f, 2f), piece.position);

            // After a handle's drag the gizmo type still switches; the y ring's grip dragged to the right turns the
            // piece clockwise seen from above, about y alone.
            player.Click(UI + "GizmoControl/toggles 3");
            Assert.True(gizmo.transform.Find("rotationGizmo").gameObject.activeSelf);
            var grip = Handle("rotationGizmo/yAxis");
            Drag(grip, grip.position + new Vector3(0.15f, 0f, 0f), grip.position + new Vector3(0.3f, 0f, 0f));
            Assert.InRange(piece.eulerAngles.y, 20f, 70f);
            Near(new Vector3(0f, piece.eulerAngles.y, 0f), piece.eulerAngles);
            Near(piece.eulerAngles, gizmo.transform.eulerAngles);
        }
    }
}
