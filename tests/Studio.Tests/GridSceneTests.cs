/*
 * Checks the grid prototype scene and the StudioView tool scene by loading each through Player,
 * clicking paths, then reading transforms, components and private fields. Grid prepares the usual
 * state: the default grid created and the furniture list shown. Pick clicks a list button and
 * returns the holder the scene made, or null. ClickAt turns a world point into a screen point and
 * clicks the grid view there, so the main camera decides where clicks land. Positions are compared
 * by Near to within 0.01 m; a held piece sits at Lifted height and a dropped one at y 0, and most
 * tests tell them apart that way.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Graphics;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The grid/furniture prototype scene (SceneControllerBehaviour) and the StudioView tool scene as the start builds
    /// and runs them, driven by the user's clicks: on the panels, and on the grid view (ScreenInputTrigger) where a
    /// world point shows on screen.
    /// </summary>
    public class GridSceneTests : StudioTest
    {
        const string UI = "UIBehaviour/";
        /// <summary>
        /// Parent under which the scene makes one holder per picked piece, named
        /// Base_furniturePerfabs with the list index.
        /// </summary>
        const string Dropped = "SceneControllerBehaviour/droppedObject/";
        /// <summary>
        /// Height of a piece held under the mouse; a dropped piece sits at 0.
        /// </summary>
        const float Lifted = 0.25f;

        /// <summary>
        /// The player's log goes to a null writer and is discarded.
        /// </summary>
        readonly Player player = new Player(TextWriter.Null);

        public override void Dispose()
        {
            player.Dispose();
            base.Dispose();
        }

        // The grid scene with the form's default grid (10 x 10 cells of 1 m from the origin) and the furniture list shown.
        void Grid()
        {
            player.Load("SceneControllerBehaviour");
            player.Click(UI + "tempCreateGridUIButton");
            player.Click(UI + "GridCreatorUI/createBtn");
            player.Click(UI + "tempLoadButton");
        }

        // Furniture i picked from the list: the holder the scene makes for it.
        Transform Pick(int i)
        {
            player.Click(UI + "ObjectListUIBehaviour/horizontalPanel/buttonPrefab(Clone)#" + i);
            // When the scene made no holder, Find gives null and Pick returns null instead of
            // throwing.
            return player.Find(Dropped + "Base_furniturePerfabs " + i)?.transform;
        }

        static string Screen(Vector3 world)
        {
            var p = Camera.main.WorldToScreenPoint(world);
            return string.Format(CultureInfo.InvariantCulture, "@{0},{1}", p.x, p.y);
        }

        // A left click on the grid view where the world point shows (the mouse moves there first).
        void ClickAt(Vector3 world) => player.Click("ScreenInputTrigger " + Screen(world));

        /// <summary>
        /// Distance under 0.01 m, with both vectors in the failure message.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);

        [Fact]
        public void TheGridFormCreatesAPlaneOverTheGridOnce()
        {
            player.Load("SceneControllerBehaviour");
            // The form stays hidden until its button is clicked.
            Assert.False(player.Find(UI + "GridCreatorUI").activeSelf);

            player.Click(UI + "tempCreateGridUIButton");
            // Width 8 and cell size 0.5; every other field keeps its default, giving 8 x 10 cells.
            player.TypeInto(UI + "GridCreatorUI/widthInputField", "8");
            player.TypeInto(UI + "GridCreatorUI/cellSizeInputField", "0.5");
            player.Click(UI + "GridCreatorUI/createBtn");

            // 8 x 10 cells of 0.5 m: the 10 m plane scaled to 4 x 5 m, centred at half the far corner (4, 0, 5).
            var plane = player.Find("plane(Clone)");
            Assert.False(player.Find(UI + "GridCreatorUI").activeSelf);
            // The plane sits at y 0.005 with a y scale of 0.01; the test fixes both values along
            // with x and z.
            Near(new Vector3(2f, 0.005f, 2.5f), plane.transform.position);
            Near(new Vector3(0.4f, 0.01f, 0.5f), plane.transform.localScale);
            Assert.Equal(Color.gray, plane.GetComponent<Renderer>().sharedMaterial.color);

            // Opening the form and creating again must not add a second plane; the count covers
            // only the active scene's root objects.
            player.Click(UI + "tempCreateGridUIButton");
            player.Click(UI + "GridCreatorUI/createBtn");
            Assert.Single(SceneManagerRoots(), g => g.name == "plane(Clone)");
        }

        [Fact]
        public void AGridFromAnOriginTakesDropsFromThatOrigin()
        {
            player.Load("SceneControllerBehaviour");
            player.Click(UI + "tempCreateGridUIButton");
            // Only the origin's x changes, to 4.
            player.TypeInto(UI + "GridCreatorUI/originPositionXInputField", "4");
            player.Click(UI + "GridCreatorUI/createBtn");
            player.Click(UI + "tempLoadButton");

            // 10 x 10 cells from (4, 0, 0): the plane spans x 4 to 14.
            Near(new Vector3(9f, 0.005f, 5f), player.Find("plane(Clone)").transform.position);
            // A drop at x 3, left of the plane, is refused and the piece stays held; x 13, inside
            // 4 to 14, is taken and the piece settles at y 0.
            var piece = Pick(0);
            ClickAt(new Vector3(3f, Lifted, 5f));
            Near(new Vector3(3f, Lifted, 5f), piece.position);
            ClickAt(new Vector3(13f, Lifted, 5f));
            Near(new Vector3(13f, 0f, 5f), piece.position);
        }

        /// <summary>
        /// All root objects of the active scene.
        /// </summary>
        static GameObject[] SceneManagerRoots() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();

        [Fact]
        public void FurnitureIsPickedOnlyOnceAGridExists()
        {
            player.Load("SceneControllerBehaviour");
            player.Click(UI + "tempLoadButton");
            // Without a grid, the list button makes no holder.
            Assert.Null(Pick(0));

            player.Click(UI + "tempCreateGridUIButton");
            player.Click(UI + "GridCreatorUI/createBtn");
            // Once a grid exists, the list shown earlier picks without tempLoadButton being
            // clicked again.
            Assert.NotNull(Pick(0));
        }

        [Fact]
        public void PickedFurnitureFollowsTheMouseAndDropsWhereTheGridIsClicked()
        {
            Grid();
            // The list has two entries, labelled by index.
            var labels = player.Find(UI + "ObjectListUIBehaviour/horizontalPanel").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text);
            Assert.Equal(new[] { "0", "1" }, labels);

            var piece = Pick(1);
            // The holder's first child is the instantiated prefab, so the holder and the model are
            // separate objects.
            Assert.Equal("furniturePerfabs 1(Clone)", piece.GetChild(0).name);
            Assert.Equal(Lifted, piece.position.y, 3);

            // Off the grid the click is refused: the piece stays held under the mouse.
            ClickAt(new Vector3(12f, Lifted, 5f));
            // x 12 is past the default grid's 10 m edge.
            Near(new Vector3(12f, Lifted, 5f), piece.position);

            // After this drop the piece no longer follows the mouse: a pointer move to (7, 7) over
            // 10 frames leaves it where it landed.
            ClickAt(new Vector3(3f, Lifted, 4f));
            Near(new Vector3(3f, 0f, 4f), piece.position);
            EventSystem.PointerMove(Camera.main.WorldToScreenPoint(new Vector3(7f, Lifted, 7f)), player.Find("ScreenInputTrigger"));
            player.Frames(10);
            Near(new Vector3(3f, 0f, 4f), piece.position);
        }

        [Fact]
        public void ClickingAPlacedPieceInSelectModePicksItUpAndTheNextClickMovesIt()
        {
            Grid();
            var piece = Pick(0);
            ClickAt(new Vector3(2f, Lifted, 2f));

            // A click where the placed piece shows; in the default Select mode it lifts the piece
            // back to Lifted.
            player.Click("ScreenInputTrigger @" + Dropped + piece.name);
            Assert.Equal(Lifted, piece.position.y, 3);
            ClickAt(new Vector3(6f, Lifted, 7f));
            Near(new Vector3(6f, 0f, 7f), piece.position);
        }

        [Fact]
        public void GizmoTogglesSetTheGizmoTypeAndShowItsHandles()
        {
            Grid();
            var piece = Pick(0);
            ClickAt(new Vector3(2f, Lifted, 2f));
            var gizmo = player.Find("GizmoBehaviour/");
            var toggles = Enumerable.Range(0, 4).Select(i => player.Find(UI + "GizmoControl/toggles " + i).GetComponent<Toggle>()).ToArray();
            bool[] Shown() => new[] { "positionGizmo", "rotationGizmo", "scaleGizmo" }.Select(n => gizmo.transform.Find(n).gameObject.activeSelf).ToArray();

            // Toggle 1 shows only positionGizmo and toggle 3 only rotationGizmo; afterwards toggle
            // 3 is the only toggle on.
            player.Click(UI + "GizmoControl/toggles 1");
            Assert.Equal(new[] { true, false, false }, Shown());
            player.Click(UI + "GizmoControl/toggles 3");
            Assert.Equal(new[] { false, true, false }, Shown());
            Assert.Equal(new[] { false, false, false, true }, toggles.Select(t => t.isOn));

            // Only Select picks pieces up.
            player.Click("ScreenInputTrigger @" + Dropped + piece.name);
            // In rotation mode the click leaves the piece on the ground.
            Assert.Equal(0f, piece.position.y, 3);

            // A new piece switches back to Select and shows it on the toggles.
            Assert.Equal(Lifted, Pick(1).position.y, 3);
            // Picking a new piece turns toggle 0 back on and hides the anchor, so the gizmo leaves
            // the previous piece.
            Assert.Equal(new[] { true, false, false, false }, toggles.Select(t => t.isOn));
            Assert.False(gizmo.transform.Find("anchorObject").gameObject.activeSelf);
        }

        [Fact]
        public void TheGizmoSitsOnTheSelectedPieceAndFollowsItWhenMoved()
        {
            Grid();
            var piece = Pick(0);
            ClickAt(new Vector3(2f, Lifted, 2f));
            var gizmo = player.Find("GizmoBehaviour");

            player.Click(UI + "GizmoControl/toggles 1");
            player.Click("ScreenInputTrigger @" + Dropped + piece.name);
            Near(piece.position, gizmo.transform.position);
            Assert.True(gizmo.transform.Find("anchorObject").gameObject.activeSelf);
            Assert.True(gizmo.transform.Find("positionGizmo").gameObject.activeSelf);

            // Moved in Select mode, then selected again: the gizmo is on it there; a click on nothing hides it.
            player.Click(UI + "GizmoControl/toggles 0");
            player.Click("ScreenInputTrigger @" + Dropped + piece.name);
            ClickAt(new Vector3(6f, Lifted, 7f));
            player.Click(UI + "GizmoControl/toggles 2");
            player.Click("ScreenInputTrigger @" + Dropped + piece.name);
            // The gizmo is at the new spot, so it follows the piece rather than staying where it
            // first showed.
            Near(new Vector3(6f, 0f, 7f), gizmo.transform.position);
            Assert.True(gizmo.transform.Find("scaleGizmo").gameObject.activeSelf);
            // Screen point (0, 0) is the bottom-left corner, where this view shows no piece.
            player.Click("ScreenInputTrigger @0,0");
            Assert.False(gizmo.transform.Find("anchorObject").gameObject.activeSelf);
        }

        [Fact]
        public void PickingAPieceInTheHierarchyPicksItUp()
        {
            Grid();
            var piece = Pick(0);
            ClickAt(new Vector3(2f, Lifted, 2f));

            // The user clicks the piece's mesh in the hierarchy panel; its holder is what moves.
            player.Click(UI + "HierarchyUIBehaviour/runtimeHierarchy/" + Dropped + piece.name + "/" + piece.GetChild(0).name);
            // The path runs through the runtime hierarchy panel, then the piece's scene path and
            // its child mesh; the holder is what rises.
            Assert.Equal(Lifted, piece.position.y, 3);
        }

        [Fact]
        public void AHeldPieceTurnsOnRightClickAndBackspaceDeletesIt()
        {
            Grid();
            var piece = Pick(0);

            // A right click on the held piece's own screen point turns it 90 degrees about y.
            player.Run("rclick ScreenInputTrigger " + Screen(piece.position));
            Assert.Equal(90f, piece.eulerAngles.y, 3);

            player.Key("Backspace");
            // Backspace removes the held piece, leaving droppedObject with no children.
            Assert.Equal(0, player.Find(Dropped).transform.childCount);
            // The next piece is picked up as the first was.
            Assert.Equal(Lifted, Pick(1).position.y, 3);
        }

        [Fact]
        public void StudioViewsAssetButtonShowsItselfSelected()
        {
            player.Load("StudioView");
            // backgroundImage, outline and isSelected are private fields, read through
            // StudioScene.Get.
            var button = player.Find("StudioView/assetButtonGameObject").GetComponent<AssetButtonView>();
            var background = StudioScene.Get<Image>(button, "backgroundImage");

            player.Click("StudioView/assetButtonGameObject/assetButton");
            Assert.True(background.enabled);
            Assert.Equal((Color)ColorsSO.Object.CS_Black, background.color);
            Assert.True(StudioScene.Get<GameObject>(button, "outline").activeSelf);
        }

        [Fact]
        public void StudioViewsAssetButtonAddsABoxWithItsFigureDrawn()
        {
            player.Load("StudioView");
            player.Click("StudioView/assetButtonGameObject/assetButton");
            // Two clicks leave two children under assetRoot, and the figure is read from the
            // second.
            player.Click("StudioView/assetButtonGameObject/assetButton");

            var boxes = player.Find("StudioView/assetRoot").transform;
            Assert.Equal(2, boxes.childCount);
            var figure = boxes.GetChild(1).GetComponentInChildren<SquareGraphics>();
            // Four vertices means the figure's mesh has been built, not left empty.
            Assert.Equal(4, figure.canvasRenderer.GetMesh().vertexCount);
        }

        [Fact]
        public void StudioViewsToolButtonsSetTheGizmoTypeAndMarkTheirButton()
        {
            player.Load("StudioView");
            var tools = Enumerable.Range(0, 4).Select(i => player.Find("StudioView/toolBarGameObject/toolButtons " + i).GetComponent<ToolBarButtonView>()).ToArray();

            player.Click("StudioView/toolBarGameObject/toolButtons 2");
            // Button 2 sets the shared gizmo's type to Scale and marks only itself as selected.
            Assert.Equal(GizmoType.Scale, Gizmo.Instance(tools[0].gameObject).CurrentType.Value);
            Assert.Equal(new[] { false, false, true, false }, tools.Select(t => StudioScene.Get<bool>(t, "isSelected")));
        }
    }
}
