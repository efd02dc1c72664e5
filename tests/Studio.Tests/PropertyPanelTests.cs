/*
 * Checks the property panel of a placed asset through the Player in a StudioScene: typed transform
 * values, an animation that is added, played and stopped, and a colour preset that is picked.
 * Saved runs File > Save and reads back the saved PlacedAssetLayer.xml to find a named asset's
 * node. Value then walks that node by child element names down to a float. Two tests also reopen
 * the saved project through FrameAssetTests.SaveAndReopen to check what the importer rebuilds.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Vallerio.SpaceMaker.Authoring;
using Xunit;
using static Studio.Tests.StudioAssets;

namespace Studio.Tests
{
    /// <summary>
    /// The property panel of a selected asset, used as a user does through the Player: typed transform values, an
    /// animation added and played, and a colour picked for an asset whose build has colour presets; saved with File > Save.
    /// </summary>
    public class PropertyPanelTests : StudioTest, IClassFixture<ContentServer>
    {
        /// <summary>
        /// Property boxes are clones of one name: the first is addressed bare and the second as
        /// "#1".
        /// </summary>
        const string Panel = "XRStudioSceneView/propertyView/", Box = Panel + "contentArea/propertyItemBox(Clone)", Tools = "XRStudioSceneView/toolBarView/";

        static string Text(StudioScene scene, string path) => scene.Player.Find(path).GetComponent<TMPro.TMP_InputField>().text;

        // File > Save, and the saved placed-asset layer's node of that name.
        static XElement Saved(StudioScene scene, string name)
        {
            scene.Player.Click("XRStudioSceneView/programBarView/spaceButton");
            scene.Player.Click("XRStudioSceneView/programBarView/menuContent/menuItemPrefab(Clone)#0/bgButton");
            // Single throws unless exactly one layer file lies under SavedProjects, which holds
            // while each test saves only one project.
            var file = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "SavedProjects"), "PlacedAssetLayer.xml", SearchOption.AllDirectories).Single();
            // Matching on local name ignores any namespace. The asset's node is the parent of its
            // name element, and two assets with one name would fail Single.
            return XDocument.Load(file).Descendants().Single(e => e.Name.LocalName == "name" && e.Value == name).Parent;
        }

        /// <summary>
        /// Follows each name to the first child element with that local name, then parses its text
        /// with the invariant culture so that '.' reads as the decimal point on any locale. For
        /// example, ("transform", "position", "x") reads node/transform/position/x.
        /// </summary>
        static float Value(XElement node, params string[] path) => float.Parse(path.Aggregate(node, (e, n) => e.Elements().First(c => c.Name.LocalName == n)).Value, System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void AValueTypedForTheAssetPickedInTheExplorerMovesItAndIsSavedWhileTextThatIsNoNumberLeavesIt()
        {
            using var scene = StudioScene.Open();
            var chair = scene.Place("Chair");
            scene.Place("Table");
            const string Position = Box + "/content/positionItem(Clone)/";

            // Explorer item 0 is the chair, since it was placed first; clicking it makes it the
            // gizmo's target.
            scene.Player.Click("XRStudioSceneView/explorerView/content/explorerItemPrefab(Clone)#0");
            Assert.Same(chair, scene.Gizmo.TargetObject);
            var y = chair.transform.position.y;
            scene.Player.TypeInto(Position + "xValue", "3.5");
            // Text that is no number is rejected, and the field goes back to the current y rounded
            // to three places.
            scene.Player.TypeInto(Position + "yValue", "abc");

            Assert.Equal(new Vector3(3.5f, y, chair.transform.position.z), chair.transform.position);
            Assert.Equal(System.Math.Round(y, 3).ToString(), Text(scene, Position + "yValue"));
            // The typed x reaches the save as 3.5.
            Assert.Equal(3.5f, Value(Saved(scene, "Chair"), "transform", "position", "x"));
            Assert.Empty(scene.Player.Errors);
        }

        [Fact]
        public void AnAddedAnimationMovesItsAssetWhilePlayingAndStopPutsItBack()
        {
            using var scene = StudioScene.Open();
            var chair = scene.Place("Chair");
            // The animation box is the second property box, the one that addBtn adds.
            const string Items = Box + "#1/content/";
            scene.Player.Click(Panel + "addBtnArea/addBtn");
            scene.Player.Click(Items + "animTypeItem(Clone)/value");
            // Dropdown item 2 is Scale.
            scene.Player.Click(Items + "animTypeItem(Clone)/value/Dropdown List/Item 2: Scale");
            scene.Player.TypeInto(Items + "animDurationItem(Clone)/value", "4");

            scene.Player.Click(Tools + "playButton/button");
            // Read while playing, so the range allows for how far the 4-second scale animation has
            // run.
            Assert.InRange(chair.transform.localScale.x, 1.05f, 1.35f);
            scene.Player.Click(Tools + "stopButton/button");
            // Stop puts the scale back to one.
            Assert.Equal(Vector3.one, chair.transform.localScale);

            // As a saved project is reopened: the importer's animation takes the curves the factory names.
            var copy = new GameObject("Copy");
            // Process on a bare object with a Position animation; after 30 frames it has risen
            // above 0.05.
            new PlacedAssetAnimationComponent { enable = true, type = AnimType.Position, duration = 4 }.Process(copy);
            StudioScene.Frames(30);
            Assert.True(copy.transform.position.y > 0.05f);
            // Reopened in edit mode, the saved animation stands still.
            Assert.Equal(Vector3.one, FrameAssetTests.SaveAndReopen(scene, "Chair").transform.localScale);
            Assert.Empty(scene.Player.Errors);
        }

        [Fact]
        public void APresetPickedForAnAssetWithColourPresetsRecoloursItsRendererAndIsSaved()
        {
            using var scene = StudioScene.Open(new Build
            {
                Name = "Sofa",
                Bundle = "Sofa: MeshRenderer\nSofa: MeshRenderer.localBounds=0 0.2 0 2 0.4 1\nSofa/Seat: MeshRenderer\nSofa/Seat: MeshRenderer.sharedMaterial=Fabric\n",
                Meta = "{ \"colorPresets\": [ { \"referenceMaterials\": [ \"Fabric\" ], \"referenceRednedrer\": [ \"Sofa/Seat\" ] } ] }"
            });
            // Seat is the renderer named in the meta's colour preset, with the Fabric material.
            var seat = scene.Place("Sofa").transform.Find("Seat").GetComponent<Renderer>();
            const string Colour = Box + "#1/content/colorItem(Clone)/";
            // Before a pick the colour field shows white.
            Assert.Equal("FFFFFF", Text(scene, Colour + "colorValue"));

            scene.Player.Click(Colour + "colorDisplay");
            // Presets are named by their hex colour.
            scene.Player.Click("XRStudioSceneView/colorPickerPrefab(Clone)/colorPicker/Presets/Preset FF0000");

            Assert.Equal(Color.red, seat.sharedMaterial.color);
            Assert.Equal("FF0000", Text(scene, Colour + "colorValue"));
            var saved = Saved(scene, "Sofa");
            // The save holds the pick in the first component's colour: r is 1 and g is 0.
            Assert.Equal((1f, 0f), (Value(saved, "Components", "Component", "color", "r"), Value(saved, "Components", "Component", "color", "g")));
            // Reopened, the model's node loads its build again: the seat comes back, recoloured.
            Assert.Equal(Color.red, FrameAssetTests.SaveAndReopen(scene, "Sofa").transform.Find("Seat").GetComponent<Renderer>().sharedMaterial.color);
            Assert.Empty(scene.Player.Errors);
        }
    }
}
