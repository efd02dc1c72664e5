/*
 * xUnit tests that open the studio scene and drive it as a user would, with one ContentServer
 * shared by every test in the class as its fixture. Each test places assets through the scene,
 * then clicks, drags or presses keys. It checks the result on the assets' transforms, the broker's
 * target machines, the gizmo and the redo/undo history. Most tests compare the history's action
 * count before and after an edit, and some undo and redo through the broker or Ctrl+Z.
 */
using System.Linq;
using ContentStudio;
using UnityEngine;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.RedoUndo;
using VallerioXR.Extension;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// Selecting placed assets and moving, turning, stretching and nudging them in the studio scene, through the
    /// assets' state machines, the broker and the gizmo as the scene joins them.
    /// </summary>
    public class EditingTests : StudioTest, IClassFixture<ContentServer>
    {
        // The scene on the first place, opened when first used (a test may open another place before).
        StudioScene opened;
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own scene, and ??=
        /// opens it at most once per test.
        /// </summary>
        StudioScene scene => opened ??= StudioScene.Open();

        public override void Dispose()
        {
            // A test that never touched the scene leaves opened null, and ?. keeps Dispose from
            // opening one only to close it.
            opened?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Compares by distance with a 1e-4 tolerance, which absorbs float error from the drags,
        /// and puts both vectors in the failure message.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"expected {expected}, was {actual}");

        /// <summary>
        /// Looked up on each use, so it always reads the current scene's history; tests take
        /// Actions.Count before an edit and expect it to grow by exactly one.
        /// </summary>
        RedoUndoScope History => scene.Scoped<RedoUndoScope>();

        // The tool as its toolbar button picks it.
        GameObject Tool(GizmoType type, int axis, AxisPart part)
        {
            // The button's name ends in the GizmoType's integer value. In these tests axis 0 is
            // dragged along x and axis 1 along y.
            scene.Player.Click("XRStudioSceneView/toolBarView/toolButtons " + (int)type);
            return scene.Part(type, axis, part);
        }

        [Fact]
        public void ClickingAnAssetSelectsItAndDeselectsTheOneSelectedBefore()
        {
            var table = scene.Place("Table");
            var chair = scene.Place("Chair");

            // Place leaves the last placed asset selected, which the nudge tests rely on when they
            // move the chair without a click, so this click has to move the selection from the
            // chair to the table.
            scene.Click(table);

            var machine = table.GetComponent<StateMachine>();
            Assert.Same(machine, scene.Broker.TargetMachines.Values.Single());
            Assert.Same(table, scene.Gizmo.TargetObject);
            Assert.Same(machine, scene.Scoped<PropertyViewModel>().GazeAtStateMachine);
            var panel = StudioScene.Get<Transform>(scene.Player.Find("XRStudioSceneView/propertyView").GetComponent<PropertyView>(), "contentArea");
            Assert.Equal("Transform", panel.GetComponentsInChildren<PropertyItemBox>().Single().Title.text);
            Assert.True(table.GetComponent<ExplorerAsset>().IsSelected.Value);
            // A selected asset's bounding box has child objects and an unselected one has none.
            Assert.NotEqual(0, table.GetComponent<BoundingBox>().boxObject.transform.childCount);
            Assert.False(chair.GetComponent<ExplorerAsset>().IsSelected.Value);
            Assert.Equal(0, chair.GetComponent<BoundingBox>().boxObject.transform.childCount);
        }

        [Fact]
        public void DraggingTheMoveHandleMovesTheAssetAlongItsAxisAndRecordsTheMove()
        {
            var table = scene.Place("Table");
            var chair = scene.Place("Chair");
            var start = chair.transform.position;
            var recorded = History.Actions.Count;
            var handle = Tool(GizmoType.Position, 0, AxisPart.Handle);

            // The target is one world unit to the right of the handle.
            scene.Drag(handle, handle.transform.position + Vector3.right);

            var moved = chair.transform.position - start;
            // The drag takes hold a few pixels past the press, so the move falls a little short of the pointer's.
            Assert.InRange(moved.x, 0.7f, 1f);
            Near(new Vector3(moved.x, 0, 0), moved);
            Near(chair.transform.position, scene.Gizmo.transform.position);
            Assert.Equal(recorded + 1, History.Actions.Count);
            Assert.IsType<TransformAction>(History.Actions.Last());
            Near(start, table.transform.position);
            // Undo puts the chair back at its start, not merely partway back.
            scene.Key("LeftControl+Z");
            Near(start, chair.transform.position);
            // Straight ahead of the camera, the y handle drags on the face the camera sees, not on a plane holding it (a
            // hand's drag, a little off the screen's middle column: a pointer right on the axis's cross plane moves nothing).
            handle = Tool(GizmoType.Position, 1, AxisPart.Handle);
            // The 0.1 x offset keeps the pointer off the screen's middle column.
            scene.Drag(handle, handle.transform.position + new Vector3(0.1f, 1, 0));
            Assert.InRange(chair.transform.position.y - start.y, 0.7f, 1f);
        }

        [Fact]
        public void DraggingARingTurnsTheAssetAboutThatAxisAndRecordsTheTurn()
        {
            var chair = scene.Place("Chair");
            var start = chair.transform.forward;
            var recorded = History.Actions.Count;
            var ring = Tool(GizmoType.Rotation, 1, AxisPart.Torus);

            scene.Drag(ring, ring.transform.position + Vector3.right * 0.5f);

            // Turned from where it stood (a turned asset doesn't first snap round to the world's axes).
            var turned = chair.transform.forward;
            // An unchanged up vector shows the turn was about y alone.
            Near(Vector3.up, chair.transform.up);
            Assert.InRange(Vector3.Angle(start, turned), 10f, 60f);
            Assert.Equal(recorded + 1, History.Actions.Count);
            scene.Broker.CommandUndo();
            // Undo must swing the forward vector more than 10 degrees away from the turned one,
            // and redo must bring it back exactly.
            Assert.True(Vector3.Angle(turned, chair.transform.forward) > 10f);
            scene.Broker.CommandRedo();
            Near(turned, chair.transform.forward);
        }

        [Fact]
        public void DraggingAScaleHandleStretchesTheAssetAlongThatAxisAndRecordsIt()
        {
            var chair = scene.Place("Chair");
            var recorded = History.Actions.Count;
            var handle = Tool(GizmoType.Scale, 0, AxisPart.Handle);

            scene.Drag(handle, handle.transform.position + Vector3.right);

            Assert.InRange(chair.transform.localScale.x, 1.5f, 2f);
            Assert.Equal(1f, chair.transform.localScale.y);
            Assert.Equal(1f, chair.transform.localScale.z);
            Assert.Equal(recorded + 1, History.Actions.Count);
            // Undo restores a scale of exactly one on every axis, so the next drag starts from the
            // original size.
            scene.Broker.CommandUndo();
            Near(Vector3.one, chair.transform.localScale);
            // Dragging half a unit toward the centre shrinks the asset to between 0.4 and 0.8.
            scene.Drag(handle, handle.transform.position + Vector3.left * 0.5f);
            Assert.InRange(chair.transform.localScale.x, 0.4f, 0.8f);
        }

        [Fact]
        public void DraggingTheScaleCentreGrowsTheAssetEvenlyWhereverTheCameraLooks()
        {
            // The second place's points look along x, across the world's xy plane: the camera taken to the first.
            opened = StudioScene.Open(1);
            scene.Player.Click("XRStudioSceneView/toolBarView/startPointButton");
            scene.Player.Click("XRStudioSceneView/povListView/scroller/Container/assetsInfoCellViewPrefab(Clone)#0/button");
            scene.Player.Click("XRStudioSceneView/povListView/dotButton");
            var chair = scene.Place("Chair");
            Tool(GizmoType.Scale, 0, AxisPart.Handle);
            // The centre handle is a child named center of the gizmo's private scaleGizmo object.
            var center = StudioScene.Get<GameObject>(scene.Gizmo, "scaleGizmo").transform.Find("center").gameObject;
            var view = scene.Camera.transform;

            // The offset is taken along the camera's own right and up, so the drag runs diagonally
            // on screen whichever way the camera faces.
            scene.Drag(center, center.transform.position + (view.right + view.up) * 0.5f);

            Assert.InRange(chair.transform.localScale.x, 1.5f, 1.8f);
            // All three scale components must equal x, so the growth is even.
            Near(Vector3.one * chair.transform.localScale.x, chair.transform.localScale);
        }

        [Fact]
        public void ArrowKeysNudgeTheSelectedAsset()
        {
            var chair = scene.Place("Chair");
            var start = chair.transform.position;

            scene.Key("RightArrow");
            scene.Key("UpArrow");

            // Each arrow press moves the asset 0.1 units, right along +x and up along +y, and the
            // gizmo follows the asset.
            Near(start + new Vector3(0.1f, 0.1f, 0), chair.transform.position);
            Near(chair.transform.position, scene.Gizmo.transform.position);
        }

        // Rules the editing jobs rest on.

        [Fact]
        public void NudgesAreFineWithControlAndNoneWhileAFieldIsBeingTypedIn()
        {
            var chair = scene.Place("Chair");
            var start = chair.transform.position;

            // With Control held, the step drops to 0.01.
            scene.Key("LeftControl+LeftArrow");
            Near(start + new Vector3(-0.01f, 0, 0), chair.transform.position);

            scene.Click(scene.Player.Find("XRStudioSceneView/toolBoxView/inventoryView/searchBehaviour/inputField"));
            scene.Key("LeftArrow");
            // Once the inventory's search field has focus, the arrow key goes to the field and the
            // asset stays where it was.
            Near(start + new Vector3(-0.01f, 0, 0), chair.transform.position);
        }

        [Fact]
        public void AnEditThatEndsWhereItBeganIsNotRecorded()
        {
            var chair = scene.Place("Chair");
            var start = chair.transform.position;
            var recorded = History.Actions.Count;
            var handle = Tool(GizmoType.Position, 0, AxisPart.Handle);
            // The hold point is 11 pixels right of the handle on screen, far enough for the drag
            // to take hold before the real move starts.
            var hold = scene.ScreenOf(handle.transform.position) + Vector2.right * 11f;

            scene.Press(handle);
            scene.MoveTo(hold);
            scene.MoveTo(hold + Vector2.right * 80f);
            Assert.True(chair.transform.position.x > start.x + 0.5f);
            // Returning to the hold point before releasing brings the chair back to its start, so
            // the whole edit is a no-op.
            scene.MoveTo(hold);
            scene.Release();

            Near(start, chair.transform.position);
            Assert.Equal(recorded, History.Actions.Count);
        }

        [Fact]
        public void AMoveStopsAtThePanoramaSphere()
        {
            var chair = scene.Place("Chair");
            var eye = scene.Camera.transform.position;
            var radius = Vector3.Distance(eye, chair.transform.position) + 0.5f;
            // The panorama's scale is set to twice the radius, and the last checks expect the
            // chair to stop exactly that far from the eye.
            Object.FindObjectOfType<SmoothTextureManager>().transform.localScale = Vector3.one * radius * 2f;
            var handle = Tool(GizmoType.Position, 0, AxisPart.Handle);

            // Five units is far more than the remaining half unit, so without the limit the chair
            // would leave the sphere.
            scene.Drag(handle, handle.transform.position + Vector3.right * 5f);

            Assert.Equal(radius, Vector3.Distance(eye, chair.transform.position), 3);
            Assert.True(chair.transform.position.x > 1f);
        }

        [Fact]
        public void WhileTheSimulationPlaysNothingStaysOrBecomesSelected()
        {
            var chair = scene.Place("Chair");
            // A tool is chosen first so the test can check that play clears it to None.
            scene.Gizmo.OnSetGizmoType(GizmoType.Position);

            scene.Player.Click("XRStudioSceneView/toolBarView/playButton/button");
            Assert.Empty(scene.Broker.TargetMachines);
            Assert.Null(scene.Gizmo.TargetObject);
            Assert.Equal(GizmoType.None, scene.Gizmo.CurrentType.Value);
            // A click during play selects nothing.
            scene.Click(chair);
            Assert.Empty(scene.Broker.TargetMachines);

            scene.Player.Click("XRStudioSceneView/toolBarView/stopButton/button");
            // Stop brings the Select tool back but does not restore the earlier selection.
            Assert.Equal(GizmoType.Select, scene.Gizmo.CurrentType.Value);
            Assert.Empty(scene.Broker.TargetMachines);
            // After stop, clicking selects again.
            scene.Click(chair);
            Assert.Same(chair, scene.Gizmo.TargetObject);
        }
    }
}
