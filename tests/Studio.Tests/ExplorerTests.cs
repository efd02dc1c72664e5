using System.Linq;
using UnityEngine;
using Xunit;
using Transform = UnityEngine.Transform;

namespace Studio.Tests
{
    /// <summary>
    /// The studio's explorer, its rows used as a user does from the start (stubs/Player) on assets placed from the toolbox:
    /// a double click, drags onto a row's top quarter or middle, and the folding toggle.
    /// </summary>
    public class ExplorerTests : StudioTest, IClassFixture<ContentServer>
    {
        const string Row = "XRStudioSceneView/explorerView/content/explorerItemPrefab(Clone)#";

        [Fact]
        public void ARowDoubleClickedFacesItsAssetAndDragsReorderAndReparentButNeverUnderOwnChild()
        {
            using var scene = StudioScene.Open();
            var chair = scene.Place("Chair");
            var table = scene.Place("Table");
            var lamp = scene.Place("Lamp");
            var player = scene.Player;
            var camera = Camera.main.transform;
            string[] Names() => scene.Layer.transform.Cast<Transform>().Select(t => t.name).ToArray();
            void Drag(int from, string to)
            {
                player.Press(Row + from);
                player.Move(to);
                player.Release();
            }

            // A double click takes the camera to the marker nearest the asset (on some maps the one it stands at), facing it.
            player.Click(Row + "0", clicks: 2);
            var marker = player.Find("XRStudioController").GetComponentsInChildren<PovController>().OrderBy(p => Vector3.Distance(p.transform.position, chair.transform.position)).First();
            Assert.Equal(marker.transform.position, camera.position);
            Assert.True(Vector3.Angle(camera.forward, chair.transform.position - camera.position) < 0.1f);

            // Dropped on a row's top quarter: above it, keeping its name; on its middle: into it (its own parent's too, keeping
            // its name); on its own child: refused.
            Drag(2, Row + "0 @" + Row + "0/topArea");
            Assert.Equal(new[] { "Lamp", "Chair", "Table" }, Names());
            Drag(0, Row + "2");
            Assert.Same(table.transform, lamp.transform.parent);
            Assert.Equal("Lamp", lamp.name);
            Drag(1, Row + "2");
            Assert.Same(scene.Layer.transform, table.transform.parent);
            Drag(2, Row + "1");
            Assert.Equal("Lamp", lamp.name);

            // Folded, the branch stays folded when the rows are rebuilt, and one click opens it again.
            player.Click(Row + "1/foldingToggle");
            Assert.False(player.Find(Row + "2").activeSelf);
            scene.Place("Chair");
            Assert.False(player.Find(Row + "2").activeSelf);
            player.Click(Row + "1/foldingToggle");
            Assert.True(player.Find(Row + "2").activeSelf);
            Assert.Empty(player.Errors);
        }
    }
}
