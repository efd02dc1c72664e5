/*
 * Every test places assets by name into a StudioScene opened in the constructor. It then drives
 * undo, redo, copy, paste and delete through the Edit menu or through key chords. Objects are
 * checked for where they end up: under scene.Layer and active, or under the recycle bin's
 * RecycleBinContainer and inactive. The selection is read from the broker's target. xUnit builds a
 * new instance for each test, so no scene is shared between tests.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// Undo and redo, copy and paste, and delete to the recycle bin in XRStudioScene as the Player builds it: the
    /// Edit menu (ProgramBarView → XRStudioSceneView.OnClickEditMenu → UniversalStateBroker) and the keys that
    /// FocusState and the broker read.
    /// </summary>
    public class UndoClipboardTests : StudioTest, IClassFixture<ContentServer>
    {
        readonly StudioScene scene;

        public UndoClipboardTests(ContentServer server)
        {
            scene = StudioScene.Open();
        }

        public override void Dispose()
        {
            // The scene is disposed before base.Dispose resets the Host and deletes the temporary
            // directory.
            scene.Dispose();
            base.Dispose();
        }

        // Opens the Edit menu: its items by title.
        Dictionary<string, MenuItemView> EditMenu()
        {
            scene.Player.Click("XRStudioSceneView/programBarView/editButton");
            // Each call clicks editButton again and builds a new dictionary keyed by the title
            // text. ToDictionary would throw if two items had the same title.
            return scene.Player.Find("XRStudioSceneView/programBarView/menuContent").GetComponentsInChildren<MenuItemView>().ToDictionary(i => StudioScene.Get<TextMeshProUGUI>(i, "title").text);
        }

        static bool Greyed(MenuItemView item) => StudioScene.Get<Image>(item, "disableImage").gameObject.activeSelf;

        void Choose(MenuItemView item)
        {
            scene.Click(StudioScene.Get<Button>(item, "bgButton").gameObject);
            // Ten frames pass after the click, so the menu action has finished before anything is
            // asserted.
            StudioScene.Frames(10);
        }

        void Edit(string item) => Choose(EditMenu()[item]);

        bool InBin(GameObject go) => go.transform.parent == RecycleBin.Instance.transform.Find("RecycleBinContainer") && !go.activeInHierarchy;

        bool Placed(GameObject go) => go.transform.parent == scene.Layer.transform && go.activeInHierarchy;

        /// <summary>
        /// Null when the broker has no valid target, meaning nothing is selected.
        /// </summary>
        GameObject Selected => scene.Broker.IsTargetValid() ? scene.Broker.TargetMachine.gameObject : null;

        [Fact]
        public void UndoAndRedoFromTheEditMenuTakeBackAndRestoreAPlacing()
        {
            var chair = scene.Place("Chair");
            var menu = EditMenu();
            Assert.False(Greyed(menu["Undo"]));
            // After a single placing, Undo is enabled and Redo is greyed.
            Assert.True(Greyed(menu["Redo"]));

            Choose(menu["Undo"]);
            Assert.True(InBin(chair));
            Assert.Null(Selected);

            menu = EditMenu();
            // Once the only step has been undone, Undo greys out.
            Assert.True(Greyed(menu["Undo"]));
            Choose(menu["Redo"]);
            Assert.True(Placed(chair));
            Assert.Same(chair, Selected);
        }

        [Fact]
        public void ControlZTakesBackTwentyStepsAtMost()
        {
            // Twenty-one placings are one more than the twenty steps that Ctrl+Z can take back.
            var chairs = Enumerable.Range(0, 21).Select(i => scene.Place("Chair")).ToList();

            for (int i = 0; i < 21; i++)
                scene.Key("LeftControl+Z");

            // Only 20 of the 21 steps are undone, so chairs[0] stays placed. The first redo
            // restores chairs[1], the oldest step that was undone.
            Assert.True(Placed(chairs[0]));
            Assert.All(chairs.Skip(1), c => Assert.True(InBin(c)));
            scene.Key("LeftControl+Y");
            Assert.True(Placed(chairs[1]));
        }

        [Fact]
        public void ControlCAndVPasteANewlyNamedCloneBesideItThatUndoTakesBack()
        {
            var chair = scene.Place("Chair");

            scene.Key("LeftControl+C");
            scene.Key("LeftControl+V");

            // The clone is named Chair(1), next to the original Chair.
            var clone = scene.Layer.transform.Find("Chair(1)").gameObject;
            Assert.NotNull(clone.GetComponent<AssetStateMachine>());
            // The offset is measured in the chair's own frame. It must be non-zero, within one
            // unit along x and y, and zero along z.
            var offset = Quaternion.Inverse(chair.transform.rotation) * (clone.transform.position - chair.transform.position);
            Assert.InRange(offset.x, -1f, 1f);
            Assert.InRange(offset.y, -1f, 1f);
            Assert.Equal(0f, offset.z, 4);
            Assert.NotEqual(Vector3.zero, offset);
            Assert.Same(clone, Selected);

            Edit("Undo");
            Assert.True(InBin(clone));
            // Undo takes back only the paste and leaves the original in place.
            Assert.True(Placed(chair));
        }

        [Fact]
        public void DeleteSendsTheSelectedObjectToTheBinAndUndoBringsItBackSelected()
        {
            var chair = scene.Place("Chair");
            Assert.Same(chair, Selected);

            scene.Key("Delete");
            Assert.True(InBin(chair));
            Assert.Null(Selected);

            Edit("Undo");
            Assert.True(Placed(chair));
            Assert.Same(chair, Selected);
        }

        [Fact]
        public void ANewStepDropsTheStepsUndoneBeforeIt()
        {
            var first = scene.Place("Chair");
            var second = scene.Place("Table");
            Edit("Undo");
            // Placing Lamp after undoing Table drops the redo step, so choosing Redo leaves the
            // table in the bin. The two undos then take back Lamp and Chair.
            scene.Place("Lamp");

            var menu = EditMenu();
            Assert.True(Greyed(menu["Redo"]));
            Choose(menu["Redo"]);
            Assert.True(InBin(second));
            Edit("Undo");
            Edit("Undo");
            Assert.True(InBin(first));
        }

        [Fact]
        public void PastedNamesCountOnFromTheHighestNumberAmongTheSiblings()
        {
            var chair = scene.Place("Chair");
            scene.Key("LeftControl+C");
            scene.Key("LeftControl+V");
            scene.Key("LeftControl+V");
            // Two pastes give Chair(1) and then Chair(2).
            Assert.NotNull(scene.Layer.transform.Find("Chair(2)"));

            scene.Click(scene.Layer.transform.Find("Chair(1)").gameObject);
            Edit("Copy");
            Edit("Paste");
            // Copying Chair(1) and pasting gives Chair(3), one more than the highest number among
            // the siblings.
            Assert.NotNull(scene.Layer.transform.Find("Chair(3)"));
        }

        [Fact]
        public void ShortcutsNeedControlAndAreOffWhileATextFieldHasFocus()
        {
            var chair = scene.Place("Chair");
            int count = scene.Layer.transform.childCount;
            scene.Key("C");
            scene.Key("LeftControl+V");
            // C without Control copies nothing, so Ctrl+V adds no child.
            Assert.Equal(count, scene.Layer.transform.childCount);

            // The toolbox's search box.
            scene.Click(scene.Player.Find("XRStudioSceneView/toolBoxView/inventoryView/searchBehaviour/inputField"));
            // While the search box has focus, Backspace goes to the text field and does not delete
            // the selected chair.
            scene.Key("Backspace");
            Assert.True(Placed(chair));
        }
    }
}
