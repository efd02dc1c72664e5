/*
 * Drives the studio scene through the Player stub the way a user would, by clicking, typing,
 * dragging and scrolling on named UI paths, and then checks the start point, the camera, the
 * auto-play frames and the saved project. The constructor opens a StudioScene for each test
 * instance and waits for the loading popup to close before any test acts, and Dispose closes the
 * scene again. The helpers build on each other: GoTo picks a point of view from the list and opens
 * the frame strip, FrameAt also adds a frame there, and Menu finds a program-bar menu item by its
 * title. Frames reads the strip's live list, so each read reflects the latest clicks.
 */
using System.IO;
using System.Linq;
using ContentStudio;
using TMPro;
using UnityEngine;
using Vallerio.SpaceMaker.Authoring;
using Xunit;
using Transform = UnityEngine.Transform;

namespace Studio.Tests
{
    /// <summary>
    /// The studio's start point, points of view, auto-play frames, their preview and the project's Save / Save As, as the
    /// user runs them from the start (stubs/Player): toolbar toggles, the point list, the frame strip's drag surface.
    /// </summary>
    public class PointsAndFramesTests : StudioTest, IClassFixture<ContentServer>
    {
        const string Studio = "XRStudioSceneView/";
        const string Bar = Studio + "toolBarView/";
        const string List = Studio + "povListView/";
        const string Strip = Studio + "makeAutoPlayView/";
        /// <summary>
        /// Presses on this surface land on the cell whose index callers append after the "#", so
        /// drags start and end over particular frame cells.
        /// </summary>
        const string Surface = Strip + "draggableComponent @" + Strip + "scroller/Container/cellViewPrefab(Clone)#";

        readonly StudioScene scene;
        Player player => scene.Player;

        public PointsAndFramesTests()
        {
            scene = StudioScene.Open();
            // Until the loading popup is gone the scene is still loading, and clicks made earlier
            // could hit views that are not ready yet.
            Assert.True(Host.RunUntil(() => player.Find(Studio + "loadingPopupViewPrefab(Clone)") == null, 600));
        }

        public override void Dispose()
        {
            scene.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// A path that finds nothing counts as hidden, not as an error.
        /// </summary>
        bool Shown(string path) => player.Find(path)?.activeInHierarchy == true;

        /// <summary>
        /// Inactive points are included, so indexes stay the same whether or not a point's object
        /// is active.
        /// </summary>
        Transform Pov(int i) => player.Find("XRStudioController").GetComponentsInChildren<PovController>(true)[i].transform;

        /// <summary>
        /// Reads the view's non-public studioProject field, which holds the start point name that
        /// Done and Reset write.
        /// </summary>
        string StartPov => StudioScene.Get<SpaceLayer>(player.Find(Studio).GetComponent<XRStudioSceneView>(), "studioProject").spaceLayerPreference.startPOVName;

        /// <summary>
        /// The result can be null: after Delete All the test below expects null, not an empty list.
        /// </summary>
        System.Collections.Generic.List<AutoPlayFrame> Frames => player.Find(Strip).GetComponent<MakeAutoPlayView>().GetAutoPlayFrames;

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, was {actual}");

        void Menu(string button, string item)
        {
            player.Click(Studio + "programBarView/" + button);
            var items = player.Find(Studio + "programBarView/menuContent").transform.Cast<Transform>().ToList();
            // FindIndex gives -1 when no item has that title, which makes the path end in #-1.
            player.Click(Studio + "programBarView/menuContent/menuItemPrefab(Clone)#" + items.FindIndex(t => t.Find("title").GetComponent<TMP_Text>().text == item) + "/bgButton");
        }

        // The camera taken to point i from the point list, then the frame strip opened.
        void GoTo(int pov)
        {
            player.Click(Bar + "startPointButton");
            player.Click(List + "scroller/Container/assetsInfoCellViewPrefab(Clone)#" + pov + "/button");
            player.Click(Bar + "showAutoPlayViewButton");
        }

        void FrameAt(int pov)
        {
            GoTo(pov);
            // The frame records wherever GoTo has just moved the camera.
            player.Click(Strip + "addFrameButton");
        }

        [Fact]
        public void TheToolbarSetsTheStartPointAndThePointMenuResetsIt()
        {
            player.Click(Bar + "startPointButton");
            Assert.True(Shown(List) && Shown(Studio + "setStartPointView"));
            player.Click(List + "scroller/Container/assetsInfoCellViewPrefab(Clone)#1/button");
            player.Click(Studio + "setStartPointView/doneButton");
            Assert.Equal(Pov(1).name, StartPov);
            Assert.True(Shown(List + "scroller/Container/assetsInfoCellViewPrefab(Clone)#1/setStartImage"));

            // Reset on the point menu moves the start point back to the first point.
            Menu("poinBtutton", "Reset");
            player.Click(Studio + "resetStartPointPopupView/doneButton");
            Assert.Equal(Pov(0).name, StartPov);
        }

        [Fact]
        public void APointRowMovesTheCameraAndTheCloseDotClosesTheList()
        {
            player.Click(Bar + "startPointButton");
            player.Click(List + "scroller/Container/assetsInfoCellViewPrefab(Clone)#1/button");
            Near(Pov(1).position, Camera.main.transform.position);

            player.Click(List + "dotButton");
            Assert.False(Shown(List) || Shown(Studio + "setStartPointView"));
            player.Click(Bar + "startPointButton");
            Assert.True(Shown(List));
        }

        [Fact]
        public void FramesAreNamedDeletedOneByOneAndAllTogether()
        {
            FrameAt(0);
            FrameAt(1);
            // No GoTo first, so this third frame keeps point 1, where the camera still stands.
            player.Click(Strip + "addFrameButton");
            player.Click(Surface + "0/eidtorFrameButton");
            player.TypeInto(Strip + "nameInputField", "Gate");
            player.TypeInto(Strip + "descriptionInputField", "The front gate");
            player.Click(Strip + "descriptionInputSaveButton");
            player.Click(Surface + "1/eidtorFrameButton");
            player.TypeInto(Strip + "nameInputField", "Hall");
            player.Click(Strip + "descriptionInputCancelButton");
            // Hall was typed, but Cancel throws the name away, so only the first frame is named.
            Assert.Equal(new[] { "Gate", null, null }, Frames.Select(f => f.frameName));
            Assert.Equal("The front gate", Frames[0].frameDescription);

            // The camera goes to a frame clicked; a frame added after a delete gets a picture of its own.
            player.Click(Surface + "0");
            Near(Pov(0).position, Camera.main.transform.position);
            player.Click(Surface + "1/eidtorFrameButton");
            player.Click(Strip + "deleteFrameButton");
            player.Click(Strip + "addFrameButton");
            Assert.Equal(new[] { 0, 1, 2 }, Frames.Select(f => f.index));
            // Each of the three frames must point to its own thumbnail file that exists on disk,
            // including the frame added after the delete.
            Assert.Equal(3, Frames.Select(f => f.thumbNailPath).Distinct().Count(File.Exists));

            player.Click(Strip + "deleteAllButton");
            player.Click(Strip + "deleteAllPopupView/deleteAllCancelButton");
            Assert.Equal(3, Frames.Count);
            player.Click(Strip + "deleteAllButton");
            player.Click(Strip + "deleteAllPopupView/deleteAllDoneButton");
            // An emptied strip leaves the frame list null.
            Assert.Null(Frames);
        }

        [Fact]
        public void AFrameDraggedOverOthersTakesTheirPlace()
        {
            FrameAt(0);
            FrameAt(1);
            player.Click(Strip + "addFrameButton");
            var first = Frames[0];

            player.Press(Surface + "0");
            player.Move(Surface + "1");
            player.Move(Surface + "2");
            player.Release();
            // Frame 0, carried over cells 1 and 2, ends at index 2, and the indexes are numbered
            // again from 0.
            Assert.Same(first, Frames[2]);
            Assert.Equal(new[] { 0, 1, 2 }, Frames.Select(f => f.index));
            // The frame that is now first gets MoveInstant, while the moved frame, no longer
            // first, gets MoveAnimation.
            Assert.Equal(AutoPlayFrameTransitionMode.MoveInstant, Frames[0].transitionMode);
            Assert.Equal(AutoPlayFrameTransitionMode.MoveAnimation, first.transitionMode);
            // Release must clear the drag selection, or the next press would still carry the old
            // frame.
            Assert.Null(player.Find(Strip + "draggableComponent").GetComponent<DraggableComponent>().GetSelectedGameObject);
        }

        // The strip opened with n frames, turned to its start with the wheel.
        System.Collections.Generic.List<AutoPlayFrame> StripOf(int n)
        {
            player.Click(Bar + "showAutoPlayViewButton");
            for (int i = 0; i < n; i++)
                player.Click(Strip + "addFrameButton");
            // A wheel turn of -1 brings the view back to the first cells after so many were added.
            player.Scroll(Strip + "draggableComponent -1");
            return Frames.ToList();
        }

        void DragTo(string from, string to)
        {
            player.Press(Strip + "draggableComponent @" + from);
            player.Move(Strip + "draggableComponent @" + to);
        }

        bool Dragging => player.Find(Strip + "draggableComponent").GetComponent<DraggableComponent>().GetSelectedGameObject != null;

        // The dragged frame's cell shows where the pointer at x let it go (the strip, reloaded after the drop, keeps its
        // normalized position: the view may shift by up to a cell), the other frames kept in their order.
        void Landed(AutoPlayFrame dragged, System.Collections.Generic.List<AutoPlayFrame> before, float x)
        {
            Assert.Empty(player.Errors);
            Assert.False(Dragging);
            // Single means exactly one visible cell shows the dragged frame, so the frame must be
            // in view after the drop.
            var cell = player.Find(Strip + "scroller/Container").GetComponentsInChildren<AutoPlayFrameCell>().Single(c => c.dataIndex == Frames.IndexOf(dragged));
            // A 250 margin on either side allows for the view shifting by about a cell when the
            // strip reloads.
            Assert.InRange(cell.transform.position.x - x, -250f, 250f);
            Assert.Equal(before.Where(f => f != dragged), Frames.Where(f => f != dragged));
        }

        [Fact]
        public void AFrameDroppedAtTheStripsEdgeWhileItScrollsLandsUnderThePointer()
        {
            // Fifty frames make the strip far longer than the view, so holding at an edge has room
            // to scroll.
            var before = StripOf(50);
            var first = before[0];
            // Held at the right edge the strip scrolls on; the frame is dropped there midway.
            DragTo("100,120", "1850,120");
            player.Release();
            Landed(first, before, 1850f);

            // And back: a frame from the right held at the left edge.
            before = Frames.ToList();
            // The frame to drag is whichever visible cell sits closest to x = 1800.
            var dragged = player.Find(Strip + "scroller/Container").GetComponentsInChildren<AutoPlayFrameCell>().OrderBy(c => Mathf.Abs(c.transform.position.x - 1800f)).First().dataIndex;
            DragTo("1800,120", "100,120");
            player.Release();
            Landed(before[dragged], before, 100f);
        }

        [Fact]
        public void AFrameDroppedWhileItsPlaceIsScrolledOutOfViewLandsWhenItShowsAgain()
        {
            var before = StripOf(20);
            DragTo("100,120", "960,120");
            // Scrolling while holding carries the strip away, so the release comes while the
            // target place is out of view.
            player.Scroll(Strip + "draggableComponent 1");
            player.Release();
            Assert.Empty(player.Errors);
            // The drag must stay pending rather than drop the frame somewhere unseen.
            Assert.True(Dragging);

            // Scrolling back brings the place into view, and that is when the frame lands.
            player.Scroll(Strip + "draggableComponent -1");
            Landed(before[0], before, 960f);
        }

        [Fact]
        public void ThePreviewToursTheFramesWithTheEditingPanelsHidden()
        {
            FrameAt(0);
            FrameAt(1);
            player.Click(Strip + "addFrameButton");
            // A middle frame clicked in edit mode first: the tour still ends back in edit mode.
            player.Click(Surface + "1");
            GoTo(0);
            player.Click(Strip + "previewAutoPlayButton");
            Assert.False(Shown(Bar) || Shown(Studio + "propertyView") || Shown(Studio + "explorerView"));
            // The toolbar shows again only once the tour has ended, so its return is the sign that
            // the preview is over.
            Assert.True(Host.RunUntil(() => Shown(Bar), 900));
            // The tour ends on the last frame, which was added at point 1.
            Near(Pov(1).position, Camera.main.transform.position);

            player.Click(Strip + "previewAutoPlayButton");
            // Stopping partway must bring back both the toolbar and the play button.
            player.Click(Strip + "previewStopButton");
            Assert.True(Shown(Bar) && Shown(Strip + "previewAutoPlayButton"));
            Assert.False(Shown(Strip + "previewStopButton"));
        }

        [Fact]
        public void SaveAsKeepsTheStartPointAndAReopenedCopyHasItsFramesAndPictures()
        {
            FrameAt(1);
            player.Click(Bar + "startPointButton");
            player.Click(Studio + "setStartPointView/doneButton");
            var env = player.Asset<XRStudioSceneEnvSO>();
            var folder = env.savedProjectFolderPath;
            Menu("spaceButton", "Save");
            Menu("spaceButton", "Save");
            Menu("spaceButton", "Save");
            // Three Saves in a row are expected to leave six files in the project's history
            // folder.
            Assert.Equal(6, Directory.GetFiles(Path.Combine(folder, "history")).Length);
            Menu("spaceButton", "Save As");
            player.TypeInto(Studio + "createProjectView/nameInput", "Copy");
            player.Click(Studio + "createProjectView/createButton");
            // Save As moves the project into a new folder, so the old folder is left as it was.
            Assert.NotEqual(folder, env.savedProjectFolderPath);
            Menu("spaceButton", "Close");
            // Closing without saving means the reopened copy holds only what Save As wrote.
            player.Click(Studio + "closePopupView/notSavedButton");

            player.Click("ProjectLoadSceneView/showSavedListButton/button");
            player.Click("ProjectLoadSceneView/myProjectListView/scroller/Container/Cell 0/cellButton");
            Assert.Equal("Copy", env.spaceLayerPreference.spaceName);
            Assert.Equal(Pov(1).name, StartPov);
            // The frame's picture loads after the project opens, so the test waits for it to
            // arrive.
            Assert.True(Host.RunUntil(() => Frames?.Single().ThumbnailTexture != null, 300));
        }
    }
}
