using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The tool scenes as the start builds and runs them: the asset uploader (StudioResourceView) against the content
    /// service run in this process, and the thumbnail capture (StudioResourceCaptureView).
    /// </summary>
    public class ResourceToolTests : StudioTest, IClassFixture<ContentServer>
    {
        const string View = "StudioResourceView/";
        const string BuildsField = "StudioResourceView.WaitingUploadResourcePath";
        const string Os = "StandaloneWindows64";

        readonly Player player;
        readonly string scenePath = Player.Values[BuildsField];
        // Unique per test: the server keeps what every test of the class sent it.
        readonly string item = "Chair" + Guid.NewGuid().ToString("N").Substring(0, 8);

        // Made after the base class has cleared PlayerPrefs, so that the Player's settings are stored.
        public ResourceToolTests(ContentServer server)
        {
            player = new Player(TextWriter.Null);
        }

        public override void Dispose()
        {
            Player.Values[BuildsField] = scenePath;
            player.Dispose();
            base.Dispose();
        }

        string Text(string path) => player.Find(path).GetComponent<TMP_Text>().text;

        [Fact]
        public void UploadAllSendsTheBuildsToTheirContainersRecordsThemAndListsThem()
        {
            // The waiting folder the scene names, laid out as <main>/<sub>/<name>/<os>/ with an Addressables build.
            var builds = Path.Combine(Dir, "WaitingUploadResource");
            var build = Directory.CreateDirectory(Path.Combine(builds, "3Dasset", "furniture", item, Os)).FullName;
            File.WriteAllText(Path.Combine(build, "catalog_1.json"), "{\"locations\":[{\"primaryKey\":\"" + item + "\",\"internalId\":\"chair.bundle\",\"resourceType\":\"UnityEngine.GameObject\"}]}");
            File.WriteAllText(Path.Combine(build, "catalog_1.hash"), "abc");
            File.WriteAllText(Path.Combine(build, "chair.bundle"), item + ": MeshRenderer");
            File.WriteAllText(Path.Combine(build, "chair.bundle.meta"), "guid: 1");
            Player.Values[BuildsField] = builds;

            player.Load("StudioResourceView");
            player.Click(View + "showUploadReadyResourceButton");
            Assert.Contains($"3Dasset | furniture | {item} | {Os} | Ready : True", Text(View + "logTextTMP"));
            player.Click(View + "uploadAllResourceButton");
            Assert.True(Host.RunUntil(() => Text(View + "logTextTMP").Contains("TUS upload for all resources has been completed."), 3000));

            var metaFile = Path.Combine(Application.persistentDataPath, "studioResourceMeta", "DEV_UploadResource.json");
            var meta = JsonUtility.FromJson<StudioResourceLocalMeta>(File.ReadAllText(metaFile));
            var id = meta.GetAssetId("3Dasset/furniture/" + item).Value;
            Assert.Equal(Path.Combine(build, "catalog_1.json"), meta.GetMeta($"3Dasset/furniture/{item}/{Os}").catalogLocalPath);

            var manager = player.Find(View + "resourceManager").GetComponent<StudioResourceManager>();
            var resource = Host.Await(manager.GetAddressableAsset(id, Os).AsTask()).resources.Single();
            Assert.NotNull(resource.catalogUri);
            Assert.NotNull(resource.hashUri);
            Assert.Single(resource.bundleUris);

            // Shown and sent again, the build's bundle goes up once more, not once for each showing.
            int Sent() => Text(View + "logTextTMP").Split("Upload Resource File : chair.bundle ").Length - 1;
            player.Click(View + "showUploadReadyResourceButton");
            player.Click(View + "uploadAllResourceButton");
            Assert.True(Host.RunUntil(() => Text(View + "logTextTMP").Split("TUS upload for all resources has been completed.").Length == 3, 3000));
            Assert.Equal(2, Sent());

            player.Click(View + "downloadResourceButton");
            var titles = player.Find(View + "assetsScrollViewContent").GetComponentsInChildren<TMP_Text>().Select(t => t.text);
            Assert.Contains(item, titles);
            // A row's click loads its catalog and places the asset's prefab.
            player.Click(View + "assetsScrollViewContent/assetsScrollCellPrefab(Clone)");
            Assert.True(Host.RunUntil(() => GameObject.Find(item + "(Clone)") != null, 600));
            Assert.Empty(player.Errors);
        }

        [Fact]
        public void CaptureWritesTheRenderTextureAsAThumbnailPng()
        {
            player.Load("StudioResourceCaptureView");
            player.Click("StudioResourceCaptureView/captureButton");

            var png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Thumbnail", "Thumbnail.png"));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            Assert.Equal(256, png[19] | png[18] << 8);
            Assert.Empty(player.Errors);
        }
    }
}
