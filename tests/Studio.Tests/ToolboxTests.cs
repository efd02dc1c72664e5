/*
 * Each test opens a StudioScene from a set of Build entries, works the toolbox through the scene's
 * Player (clicks, scrolling, typing) or through scene.Place, and then checks the listed rows, the
 * placed object and the undo history. Every test ends by asserting that the Player recorded no
 * errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.RedoUndo;
using Xunit;
using static Studio.Tests.StudioAssets;

namespace Studio.Tests
{
    /// <summary>
    /// The studio's toolbox with assets uploaded to the content service as a user uploads them: browsing its list
    /// (thumbnails, the mouse wheel, the category list, the search) and placing an asset by clicking its row.
    /// </summary>
    public class ToolboxTests : StudioTest, IClassFixture<ContentServer>
    {
        /// <summary>
        /// Gets the Image that StudioScene.Get finds on the cell under the name thumbnailImage and
        /// returns its sprite's texture, so that tests can compare it with Texture2D.whiteTexture.
        /// </summary>
        static Texture Thumbnail(AssetInfoCellView cell) => StudioScene.Get<Image>(cell, "thumbnailImage").sprite.texture;

        [Fact]
        public void EveryAssetWithABuildForThisPlatformIsListedWithItsThumbnailAndReachedWithTheWheel()
        {
            var names = new[] { "Sofa", "Bed", "Stool", "Shelf", "Bench" };
            // Bed is built with Thumbnail = false, so it is the one row expected to show the white
            // texture. Desk is built with Os = "Android", so it is expected to get no row at all.
            using var scene = StudioScene.Open(names.Select(n => n == "Bed" ? new Build { Name = n, Bundle = "Bed: MeshRenderer\n", Thumbnail = false } : Model(n))
                .Append(new Build { Name = "Desk", Bundle = "Desk: MeshRenderer\n", Os = "Android" }).ToArray());

            // The equality holds for each name only if Bed, and no other row, shows
            // Texture2D.whiteTexture.
            Assert.All(names, n => Assert.Equal(n == "Bed", Thumbnail(scene.Row(n)) == Texture2D.whiteTexture));
            // Rows that have a real thumbnail are expected to show a texture 64 pixels wide.
            Assert.Equal(64, Thumbnail(scene.Row("Sofa")).width);
            // A delta of -100000 on the first row's button is far larger than the list, so the
            // scroll reaches its end whatever the row count.
            scene.Player.Scroll(Rows + "/assetsInfoCellViewPrefab(Clone)#0/button -100000");
            var toolbox = scene.Player.Find(Toolbox).GetComponent<InventoryView>();
            // After that scroll, the last cell view under Rows must show the last data index,
            // GetNumberOfCells(null) - 1.
            Assert.Equal(toolbox.GetNumberOfCells(null) - 1, scene.Player.Find(Rows).GetComponentsInChildren<AssetInfoCellView>().Last().dataIndex);
            // Desk, which was built only for Android, has no row, and scene.Row reports this with
            // InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => scene.Row("Desk"));
            Assert.Empty(scene.Player.Errors);
        }

        [Fact]
        public void TheCategoryListAndTheSearchNarrowTheRowsAndTheExplorerSearchesItsOwn()
        {
            var lamps = new[] { Model("Lantern"), Model("Sconce") };
            // The two lamps share the sub-category "lighting", and Stove stays outside it.
            foreach (var lamp in lamps)
                lamp.Sub = "lighting";
            using var scene = StudioScene.Open(lamps.Append(Model("Stove")).ToArray());
            const string Explorer = "XRStudioSceneView/explorerView/";
            // The texts are sorted, so the comparisons below do not depend on the order of the
            // rows.
            string[] Shown(string path) => scene.Player.Find(path).GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).OrderBy(t => t).ToArray();

            scene.Player.Click(Toolbox + "/dropDown");
            // The item's full name is read back from the dropdown list, so the click uses the
            // exact child name that ends in ": lighting".
            scene.Player.Click(Toolbox + "/dropDown/Dropdown List/" + scene.Player.Find(Toolbox + "/dropDown/Dropdown List").transform.Cast<Transform>().Single(i => i.name.EndsWith(": lighting")).name);
            Assert.Equal(new[] { "Lantern", "Sconce" }, Shown(Rows));
            Assert.Equal("lighting", Shown(Toolbox + "/dropDown").Single());
            // "SC" matches only Sconce within the chosen category, which also shows that the
            // search ignores case.
            scene.Player.TypeInto(Toolbox + "/searchBehaviour/inputField", "SC");
            Assert.Equal(new[] { "Sconce" }, Shown(Rows));
            // "stove" matches only an asset outside the chosen category, so the category filter
            // still applies and no rows remain.
            scene.Player.TypeInto(Toolbox + "/searchBehaviour/inputField", "stove");
            Assert.Empty(Shown(Rows));
            scene.Player.TypeInto(Toolbox + "/searchBehaviour/inputField", "");
            Assert.Equal(new[] { "Lantern", "Sconce" }, Shown(Rows));

            scene.Place("Lantern");
            scene.Place("Sconce");
            // The Explorer keeps its own search box: filtering it to "lant" leaves the toolbox
            // still showing both lamps.
            scene.Player.TypeInto(Explorer + "searchBehaviour/inputField", "lant");
            Assert.Equal(new[] { "Lantern" }, Shown(Explorer + "content"));
            Assert.Equal(2, Shown(Rows).Length);
            Assert.Empty(scene.Player.Errors);
        }

        [Fact]
        public void ClickingARowPlacesItsAssetUnderTheLayerSelectedWithAnUndoStep()
        {
            // Reading localBounds as a centre followed by a size, the root spans y 0 to 0.8 and
            // Top spans 0.75 to 0.85. Their union is 2 by 0.85 by 1, which is the collider size
            // checked below.
            using var scene = StudioScene.Open(Model("Chair"), new Build
            {
                Name = "Table",
                Bundle = "Table: MeshRenderer\nTable: MeshRenderer.localBounds=0 0.4 0 2 0.8 1\nTable/Top: MeshRenderer\nTable/Top: MeshRenderer.localBounds=0 0.8 0 2 0.1 1\n"
            });
            var history = scene.Scoped<RedoUndoScope>();

            var table = scene.Place("Table");

            Assert.Same(scene.Layer.transform, table.transform.parent);
            Assert.Equal("Table", table.name);
            Assert.NotNull(table.transform.Find("Top"));
            Assert.True(Vector3.Distance(new Vector3(2, 0.85f, 1), table.GetComponent<BoxCollider>().size) < 1e-4f);
            // The new object's StateMachine becomes the broker's target, so it is selected as soon
            // as it is placed.
            Assert.Same(table.GetComponent<StateMachine>(), scene.Broker.TargetMachine);
            // Placing the object records exactly one undo step, which Ctrl+Z then takes back.
            Assert.Single(history.Actions);
            scene.Key("LeftControl+Z");
            // Undo deactivates the table without destroying it.
            Assert.False(table.activeInHierarchy);
            Assert.Empty(scene.Player.Errors);
        }
    }
}
