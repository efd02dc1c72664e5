// Assets for the studio, made and uploaded as a user does (see README "Assets for the studio"). What it offers:
// - Build: one Addressables build in WaitingUploadResource/<Main>/<Sub>/<Name>/<Os>/ (catalog_1.json, catalog_1.hash,
//   the bundle's text and, with Thumbnail, thumbnail.png), e.g. Model("Chair") for a 1x1x1 3D model, or
//   new Build { Main = "2Dasset", Sub = "interior_frame", Name = "Frame", Bundle = "Frame: Canvas\n..." }; Meta, when set,
//   is its AddressableResourceMetaSO's data (meta.json).
// - Upload(player, folder, builds): writes the builds under folder and uploads them all with the StudioResourceView
//   tool scene that the Player builds (its showUploadReadyResourceButton, then uploadAllResourceButton).
// - OpenStudio(player, place): ProjectLoadScene as a first run shows it (quick guide closed), a new project on the first
//   place (or the place-th), until XRStudioScene has loaded (toolbox rows and their thumbnails included).
// StudioScene.Open(builds) does both; its Row(name) turns the list with the wheel to that row, Place(name) clicks it.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

namespace Studio.Tests
{
    public static class StudioAssets
    {
        public const string Os = "StandaloneWindows64";
        public const string Toolbox = "XRStudioSceneView/toolBoxView/inventoryView", Rows = Toolbox + "/scroller/Container";
        const string Tool = "StudioResourceView/", Load = "ProjectLoadSceneView/", BuildsField = "StudioResourceView.WaitingUploadResourcePath";

        public sealed class Build
        {
            public string Main = "3Dasset", Sub = "furniture", Name, Bundle, Meta, Os = StudioAssets.Os;
            public bool Thumbnail = true;
        }

        // A 3D model: one renderer of 1x1x1 bounds about its origin.
        public static Build Model(string name) => new Build { Name = name, Bundle = name + ": MeshRenderer\n" + name + ": MeshRenderer.localBounds=0 0 0 1 1 1\n" };

        // A 64x48 PNG.
        static readonly byte[] Png = new Texture2D(64, 48).EncodeToPNG();

        public static void Write(string folder, Build build)
        {
            var dir = Directory.CreateDirectory(Path.Combine(folder, build.Main, build.Sub, build.Name, build.Os)).FullName;
            var bundle = build.Name.ToLowerInvariant() + ".bundle";
            // Addresses of their own: each test uploads its builds again, and a key found in two loaded catalogs gives
            // both their assets.
            var key = build.Name + Guid.NewGuid().ToString("N").Substring(0, 8);
            var locations = new[] { new { primaryKey = key, internalId = bundle, resourceType = "UnityEngine.GameObject" } }.ToList();
            if (build.Thumbnail)
            {
                locations.Add(new { primaryKey = key + "_thumbnail", internalId = "thumbnail.png", resourceType = "UnityEngine.Texture2D" });
                File.WriteAllBytes(Path.Combine(dir, "thumbnail.png"), Png);
            }
            if (build.Meta != null)
            {
                locations.Add(new { primaryKey = key + "_meta", internalId = "meta.json", resourceType = "AddressableResourceMetaSO" });
                File.WriteAllText(Path.Combine(dir, "meta.json"), build.Meta);
            }
            File.WriteAllText(Path.Combine(dir, "catalog_1.json"), JsonConvert.SerializeObject(new { locations }));
            File.WriteAllText(Path.Combine(dir, "catalog_1.hash"), "1");
            File.WriteAllText(Path.Combine(dir, bundle), build.Bundle);
        }

        public static void Upload(Player player, string folder, params Build[] builds)
        {
            foreach (var build in builds)
                Write(folder, build);
            var scenePath = Player.Values[BuildsField];
            Player.Values[BuildsField] = folder;
            try
            {
                player.Load("StudioResourceView");
                player.Click(Tool + "showUploadReadyResourceButton");
                player.Click(Tool + "uploadAllResourceButton");
                if (!Host.RunUntil(() => Text(player, Tool + "logTextTMP").Contains("TUS upload for all resources has been completed."), 3000))
                    throw new InvalidOperationException("The upload did not end: " + string.Join("\n", player.Errors));
            }
            finally
            {
                Player.Values[BuildsField] = scenePath;
            }
        }

        public static void OpenStudio(Player player, int place = 0)
        {
            player.Load("ProjectLoadScene");
            player.Click(Load + "guideViewPrefab(Clone)/closeBtn");
            player.Click(Load + "guideViewPrefab(Clone)/doneBtn");
            player.Click(Load + "projectListView/scroller/Container/Cell 0 to 3/toProjectButtonPrefab(Clone)#" + place + "/button");
            player.TypeInto(Load + "createProjectView/nameInput", "Test");
            player.Click(Load + "createProjectView/createButton");
            // Loaded once the loading popup has gone and the toolbox's thumbnails are in (their loader done).
            if (!Host.RunUntil(() => player.Find(Toolbox) != null && player.Find("XRStudioSceneView/loadingPopupViewPrefab(Clone)") == null
                && StudioScene.Get<CancellationTokenSource>(player.Find(Toolbox).GetComponent<InventoryView>(), "cancelToken") == null, 1200))
                throw new InvalidOperationException("XRStudioScene did not load: " + string.Join("\n", player.Errors));
        }

        static string Text(Player player, string path) => player.Find(path).GetComponent<TMP_Text>().text;
    }
}
