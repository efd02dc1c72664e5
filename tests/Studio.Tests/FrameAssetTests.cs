/*
 * Drives the studio through clicks and typing to check that image, video and text frames placed
 * from the toolbox keep what the user gives them across a save and reopen. Each test opens a scene
 * with a two-dimensional asset built from bundle text through TwoD. It places the asset, fills its
 * property box through paths under Box, and asserts on the placed object's components and on the
 * player's error list. It then calls SaveAndReopen, which saves, discards the close prompt, loads
 * the first saved project and returns the reopened object, found under the placed-asset layer by
 * its old name.
 */
using System.IO;
using System.Linq;
using ContentStudio;
using TMPro;
using UnityEngine;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using Xunit;
using static Studio.Tests.StudioAssets;

namespace Studio.Tests
{
    /// <summary>
    /// Image, video and text frames uploaded to the content service and placed from the toolbox: the user picks an
    /// image file, types a video address or a text in the asset's property box; each is saved and comes back on reopen.
    /// </summary>
    public class FrameAssetTests : StudioTest, IClassFixture<ContentServer>
    {
        /// <summary>
        /// Path prefix of the property box's content in the scene view; each lookup appends an
        /// item's clone name and the control inside it, so any change to that panel's layout breaks
        /// every lookup in this file.
        /// </summary>
        const string Box = "XRStudioSceneView/propertyView/contentArea/propertyItemBox(Clone)#1/content/";
        /// <summary>
        /// The address typed in the video test; it must come back verbatim as both StreamUrl and
        /// ResourceURL, before and after reopening.
        /// </summary>
        const string Address = "https://www.youtube.com/watch?v=frame";

        /// <summary>
        /// Every asset here is a 2Dasset; only the sub-category, name and bundle text vary, and the
        /// name is what scene.Place is later asked for.
        /// </summary>
        static Build TwoD(string sub, string name, string bundle) => new Build { Main = "2Dasset", Sub = sub, Name = name, Bundle = bundle };

        // File > Save, Close without saving again, and the saved project opened from the start's list; its asset of that name.
        internal static GameObject SaveAndReopen(StudioScene scene, string name)
        {
            const string Menu = "XRStudioSceneView/programBarView/";
            // spaceButton is clicked before each item, so the menu is open for both item 0 and
            // item 2, which are chosen in that order.
            foreach (var item in new[] { 0, 2 })
            {
                scene.Player.Click(Menu + "spaceButton");
                scene.Player.Click(Menu + "menuContent/menuItemPrefab(Clone)#" + item + "/bgButton");
            }
            scene.Player.Click("XRStudioSceneView/closePopupView/notSavedButton");
            scene.Player.Click("ProjectLoadSceneView/showSavedListButton/button");
            scene.Player.Click("ProjectLoadSceneView/myProjectListView/scroller/Container/Cell 0/cellButton");
            // Waits, with a limit of 1200, for the loading popup to go, then runs 60 more frames
            // before the layer is searched; RunUntil's result is ignored here, so a timeout only
            // shows up as a failed lookup or assertion afterwards.
            Host.RunUntil(() => scene.Player.Find("XRStudioSceneView/loadingPopupViewPrefab(Clone)") == null, 1200);
            scene.Player.Frames(60);
            // The reopened asset must keep its name through the save; if the name is missing,
            // Transform.Find returns null and reading gameObject throws.
            return GameObject.Find(AuthoringConstants.PlacedAssetLayer).transform.Find(name).gameObject;
        }

        /// <summary>
        /// What an image frame displays: the main texture of the ImageExporter's ImageObject among
        /// the frame's children, read for its size to tell the two pictures apart.
        /// </summary>
        static Texture Shown(GameObject frame) => frame.GetComponentInChildren<ImageExporter>().ImageObject.mainTexture;

        [Fact]
        public void APickedImageIsCopiedForItsFrameAndShownTheNextPickReplacesItACancelKeepsItAndItIsReopened()
        {
            using var scene = StudioScene.Open(TwoD("interior_frame", "Frame", "Frame: Canvas\nFrame: RectTransform.sizeDelta=1.2 0.9\nFrame/Picture: Image\n"));
            // Two pictures of different sizes, 200x100 and 60x120, both PNG-encoded but the second
            // named .jpg, so each frame's texture and copied file can be recognised by dimensions
            // and extension.
            var wide = Path.Combine(Dir, "wide.png");
            var tall = Path.Combine(Dir, "tall.jpg");
            File.WriteAllBytes(wide, new Texture2D(200, 100).EncodeToPNG());
            File.WriteAllBytes(tall, new Texture2D(60, 120).EncodeToPNG());
            // Queues the file for the player's pick command, then clicks the image item's file
            // browser button; an empty name is the cancelled pick.
            void Pick(string file)
            {
                scene.Player.Run("pick " + file);
                scene.Player.Click(Box + "imageUrlItem(Clone)/fileBrowserButton");
            }
            var folder = scene.Player.Asset<XRStudioSceneEnvSO>().tempItemResourceFolderPath;
            // Expected copy path: the temp folder, the MediaStateMachine's instance ID, an
            // underscore, the asset's item id and the picked extension; for example, ID -1234 and
            // item id 7 with tall.jpg give -1234_7.jpg in that folder.
            string Copy(GameObject frame, string ext) => Path.Combine(folder, frame.GetComponent<MediaStateMachine>().GetInstanceID() + "_" + frame.GetComponent<PlacedAsset>().assetMeta.itemId + ext);

            // The first frame gets the wide picture; the second gets wide, then tall, then a
            // cancel, and the last placed frame is the one the box shows.
            var first = scene.Place("Frame");
            Pick(wide);
            var second = scene.Place("Frame");
            Pick(wide);
            Pick(tall);
            Pick("");

            // Sorted, so directory order doesn't matter; exactly two files means the second
            // frame's .png copy was removed when tall replaced it, and the cancel wrote nothing.
            Assert.Equal(new[] { Copy(first, ".png"), Copy(second, ".jpg") }.OrderBy(f => f), Directory.GetFiles(folder).OrderBy(f => f));
            // The copy is byte-for-byte the picked file.
            Assert.Equal(File.ReadAllBytes(tall), File.ReadAllBytes(Copy(second, ".jpg")));
            // Widths 200 and 60 show that each frame kept its own texture.
            Assert.Equal((200, 60), (Shown(first).width, Shown(second).width));
            // The box's field holds the copied path, not the picked file's path.
            Assert.Equal(Copy(second, ".jpg"), scene.Player.Find(Box + "imageUrlItem(Clone)/inputField").GetComponent<TMP_InputField>().text);
            Assert.Empty(scene.Player.Errors);

            // Heights 120 and 100 after reopening show that both frames reload from their copies.
            Assert.Equal(120, Shown(SaveAndReopen(scene, second.name)).height);
            Assert.Equal(100, Shown(GameObject.Find(AuthoringConstants.PlacedAssetLayer).transform.Find(first.name).gameObject).height);
            // A single ImageExporter shows the reload did not add a second one.
            Assert.Single(GameObject.Find(AuthoringConstants.PlacedAssetLayer).transform.Find(first.name).GetComponentsInChildren<ImageExporter>());
        }

        [Fact]
        public void ATypedVideoAddressIsPreparedSavedAndPreparedAgainOnReopen()
        {
            // The bundle wires a VideoPlayer, audio source, raw image and MediaStateView overlay
            // into StreamVideo, as in MediaTests, plus one more player component.
            using var scene = StudioScene.Open(TwoD("2Dasset_video", "Video", "Video: Canvas+RawImageGraphics+VideoPlayer+AudioSource+YoutubePlayer+StreamVideo\n"
                + "Video: RectTransform.sizeDelta=1.6 0.9\nVideo/State: MediaStateView+Button\nVideo/State/Icon: Image\n"
                + "Video/State: MediaStateView.stateImage=@Video/State/Icon\nVideo/State: MediaStateView.stateButton=@Video/State\n"
                + "Video: YoutubePlayer.videoPlayer=@Video\nVideo: StreamVideo.videoPlayer=@Video\nVideo: StreamVideo.audioSource=@Video\n"
                + "Video: StreamVideo.rawImage=@Video\nVideo: StreamVideo.mediaStateView=@Video/State\n"));
            var video = scene.Place("Video").GetComponent<StreamVideo>();
            // Before any address is typed, the overlay shows the photo sprite.
            Assert.Same(video.mediaStateView.photo, video.mediaStateView.stateImage.sprite);

            // The checks that follow expect preparation to be done when TypeInto returns: the
            // player's texture is on the raw image and the overlay shows play.
            scene.Player.TypeInto(Box + "videoUrlItem(Clone)/inputField", Address);

            Assert.Equal((Address, Address), (video.StreamUrl, video.ResourceURL));
            Assert.True(video.videoPlayer.isPrepared);
            Assert.NotNull(video.videoSize);
            Assert.Same(video.videoPlayer.texture, video.rawImage.texture);
            Assert.Same(video.mediaStateView.play, video.mediaStateView.stateImage.sprite);
            Assert.Empty(scene.Player.Errors);

            // Reopening must restore both addresses and prepare the player again with no extra
            // typing.
            var reopened = SaveAndReopen(scene, video.name).GetComponent<StreamVideo>();
            Assert.Equal((Address, Address), (reopened.StreamUrl, reopened.ResourceURL));
            Assert.True(reopened.videoPlayer.isPrepared);
            Assert.Empty(scene.Player.Errors);
        }

        [Fact]
        public void TextTypedInItsBoxIsShownByTheAssetSavedAndReopened()
        {
            using var scene = StudioScene.Open(TwoD("2Dasset_text", "Note", "Note: Canvas\nNote/Input: TMP_InputField\nNote/Input/Text: TextMeshProUGUI\n"
                + "Note/Input: TMP_InputField.textComponent=@Note/Input/Text\n"));
            var input = scene.Place("Note").GetComponentInChildren<TMP_InputField>();

            // Text and centre alignment go through the property box; the asset's own text
            // component is what must change.
            scene.Player.TypeInto(Box + "textContentItem(Clone)/inputField", "Mind the step");
            scene.Player.Click(Box + "textAlignItem(Clone)/toggleGroup/center");

            Assert.Equal(("Mind the step", TextAlignmentOptions.Center), (input.textComponent.text, input.textComponent.alignment));
            Assert.Empty(scene.Player.Errors);

            // The placed asset is the input field's parent, so its name is the parent's.
            input = SaveAndReopen(scene, input.transform.parent.name).GetComponentInChildren<TMP_InputField>();
            // After reopening, the field's own text holds the saved content, not only the text
            // component.
            Assert.Equal(("Mind the step", TextAlignmentOptions.Center), (input.text, input.textComponent.alignment));
            // Clicking the reopened asset refills the property box from it.
            scene.Player.Click(AuthoringConstants.PlacedAssetLayer + "/" + input.transform.parent.name);
            Assert.Equal("Mind the step", scene.Player.Find(Box + "textContentItem(Clone)/inputField").GetComponent<TMP_InputField>().text);
            Assert.Empty(scene.Player.Errors);
        }
    }
}
