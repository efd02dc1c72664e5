using System.Globalization;
using System.IO;
using UnityEngine;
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

        // The user's drag on the grid view, as the README gives it: pressed where the handle shows, moved to the world
        // points' screen points in turn, released.
        void Drag(string handle, params Vector3[] through)
        {
            player.Press("ScreenInputTrigger @GizmoBehaviour/" + handle);
            foreach (var point in through)
                player.Move(string.Format(CultureInfo.InvariantCulture, "ScreenInputTrigger @{0},{1}", Screen(point).x, Screen(point).y));
            player.Release();
        }

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);

        [Fact]
        public void DraggingThePositionHandleMovesThePieceAlongItsAxisAndTheGizmoFollows()
        {
            var piece = Selected(1);
            var gizmo = player.Find("GizmoBehaviour");
            var selector = gizmo.GetComponent<GizmoSelector>();

            // The drag takes hold a step past the x handle and ends 2 m beyond a point 0.5 m from it: the piece moves along
            // x alone, from where the drag took hold, a little over 2 m.
            Drag("positionGizmo/xAxis", new Vector3(4f, 0f, 2f), new Vector3(6f, 0f, 2f));
            Assert.InRange(piece.position.x, 4f, 4.5f);
            Near(new Vector3(piece.position.x, 0f, 2f), piece.position);
            Near(piece.position, gizmo.transform.position);
            // The handle under the mouse tints its axis.
            Assert.Equal(StudioScene.Get<Color>(selector, "hoverColor"), StudioScene.Get<Material>(selector, "xAxisMaterial").color);
            Assert.Equal(Color.green, StudioScene.Get<Material>(selector, "yAxisMaterial").color);

            // Up the y handle, the mouse straying towards the back: the piece rises and nothing else.
            var x = piece.position.x;
            Drag("positionGizmo/yAxis", new Vector3(x, 2f, 2f), new Vector3(x, 3f, 2.5f));
            Assert.InRange(piece.position.y, 1f, 1.5f);
            Near(new Vector3(x, piece.position.y, 2f), piece.position);
        }

        [Fact]
        public void DraggingScaleAndRotationHandlesScalesAndTurnsThePiece()
        {
            var piece = Selected(2);
            var gizmo = player.Find("GizmoBehaviour");

            // The x handle dragged outwards, as the move above: the piece is a little over 2 m wider, where it stood.
            Drag("scaleGizmo/xAxis", new Vector3(4f, 0f, 2f), new Vector3(6f, 0f, 2f));
            Assert.InRange(piece.localScale.x, 3f, 3.5f);
            Near(new Vector3(piece.localScale.x, 1f, 1f), piece.localScale);
            Near(new Vector3(2f, 0f, 2f), piece.position);

            // After a handle's drag the gizmo type still switches; the y ring's grip dragged to the right turns the
            // piece clockwise seen from above, about y alone.
            player.Click(UI + "GizmoControl/toggles 3");
            Assert.True(gizmo.transform.Find("rotationGizmo").gameObject.activeSelf);
            var grip = Handle("rotationGizmo/yAxis");
            Drag("rotationGizmo/yAxis", grip.position + new Vector3(0.15f, 0f, 0f), grip.position + new Vector3(0.3f, 0f, 0f));
            Assert.InRange(piece.eulerAngles.y, 20f, 70f);
            Near(new Vector3(0f, piece.eulerAngles.y, 0f), piece.eulerAngles);
            Near(piece.eulerAngles, gizmo.transform.eulerAngles);
        }
    }
}
