/*
 * Calls the content-service client the way the studio's resource manager does, against the server
 * fixture. It covers asset containers with their catalogs and bundles, projects with their theme
 * and files, downloads, remote images and refused requests. Manager builds the client on an
 * inactive object, fills its private serialized references by reflection, then activates it and
 * runs a frame before handing over tokens. Each test tags its names with a fresh id, because the
 * shared server keeps data from every test in the class. Failures come either as HttpException
 * with a status code or as a plain Exception carrying the status line, depending on the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Retrofit;
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The content-service client (AuthorResourceServiceManager, called as the studio's resource
    /// manager calls it) against stubs/Server, which the fixture runs in this process.
    /// </summary>
    public class ResourceServiceTests : StudioTest, IClassFixture<ContentServer>
    {
        /// <summary>
        /// The platform name passed to every container, catalog and meta call.
        /// </summary>
        const string Os = "StandaloneWindows64";
        // PNG signature and IHDR for a 4x3 picture; the stand-in reads the size from the header.
        static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 3, 8, 6, 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Kept for its Url, which download and resource URLs are checked against.
        /// </summary>
        readonly ContentServer server;
        // Unique per test: the server keeps what every test of the class sent it.
        readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        public ResourceServiceTests(ContentServer server)
        {
            this.server = server;
        }

        // The manager with its helpers as the scene holds them (serialized references set before Awake), then the
        // tokens as the studio's views hand them over after sign-in.
        AuthorResourceServiceManager Manager(string userToken = "user-token", string appToken = "app-token")
        {
            var go = new GameObject("AuthorResourceServiceManager");
            // Kept inactive while components are added, so that Awake runs only on activation,
            // after Set has filled the fields.
            go.SetActive(false);
            var helper = go.AddComponent<ResourceManagerServiceHelper>();
            Set(helper, "networkProviderSO", ScriptableObject.CreateInstance<NetworkProviderSO>());
            var manager = go.AddComponent<AuthorResourceServiceManager>();
            Set(manager, "serviceHelper", helper);
            Set(manager, "addressableHelper", go.AddComponent<AddressableResourceDownloadHelper>());
            go.SetActive(true);
            // One frame runs before the tokens are handed over, as in the scene.
            Host.Frame();
            manager.AddUserToken(userToken);
            // Both tokens may be null, as RequestsWithoutTheirTokenAreRefused passes them.
            manager.AddAppToken(appToken);
            return manager;
        }

        static void Set(object target, string field, object value)
        {
            // Looks up private instance fields only; a wrong name gives a null FieldInfo, and
            // SetValue then throws NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        FileInfo LocalFile(string name, string text) => LocalFile(name, System.Text.Encoding.UTF8.GetBytes(text));

        FileInfo LocalFile(string name, byte[] bytes)
        {
            // Written under the test's Dir; a second call with the same name overwrites the file.
            var path = Path.Combine(Dir, name);
            System.IO.File.WriteAllBytes(path, bytes);
            return new FileInfo(path);
        }

        /// <summary>
        /// The refusal tests expect this call to throw the task's own exception type.
        /// </summary>
        static T Await<T>(Cysharp.Threading.Tasks.UniTask<T> task) => Host.Await(task.AsTask());

        [Fact]
        public void AnAssetContainerTakesItsCatalogAndBundleAndListsThemInItsMeta()
        {
            var manager = Manager();
            var main = "Shape" + tag;

            var id = Await(manager.CreateAddressableContainer(main, "Arrow", "Chair"));
            var progress = new List<int>();
            // The progress callback receives percentages, and the last one reported must be 100.
            var catalogUuid = Await(manager.UploadCatalogJSON(id.ToString(), Os, LocalFile("catalog.json", "{\"locations\":[]}"), progress.Add));
            // The bundle attaches to the catalog by the uuid returned above; null means no
            // progress callback.
            Host.Await(manager.UploadAddressableResource(catalogUuid, id, Os, LocalFile("chair.bundle", new byte[1000]), null).AsTask());

            Assert.Equal(100, progress.Last());
            var meta = Await(manager.GetAddressableAsset(id, Os));
            Assert.Equal((id, main, "Arrow", "Chair"), (meta.id, meta.mainCategory, meta.subCategory, meta.name));
            var resource = Assert.Single(meta.resources);
            Assert.Equal(Os, resource.os);
            // The catalog URI ends in /resources/ followed by the catalog's uuid.
            Assert.EndsWith("/resources/" + catalogUuid, resource.catalogUri);
            Assert.Single(resource.bundleUris);

            var byMain = Await(manager.GetUserAddressableAssetMetaByMainCategory(Os));
            // byMain maps a main category to keyed groups; this tag's category holds one group
            // with one asset, this container.
            Assert.Equal(id, Assert.Single(Assert.Single(byMain[main]).Value).id);
            // Contains, not Single, because the app listing by sub category also holds containers
            // from other tests.
            Assert.Contains(Await(manager.GetAppAddressableAssetMetaByCategory(Os))["Arrow"], m => m.id == id);
        }

        [Fact]
        public void AProjectIsCreatedListedUpdatedAndTakesItsFiles()
        {
            var manager = Manager();
            string place = "place-" + tag, spot = "spot-" + tag, space = "space-" + tag;

            // A project can be made on a place and spot, or on a space id.
            var byPlace = Await(manager.CreateSpacePlus("Lobby", "maker", place, spot));
            var bySpace = Await(manager.CreateSpacePlusBySpaceId("Hall", "maker", space));
            Assert.Equal(byPlace, Assert.Single(Await(manager.GetAppSpacePlus(place, spot))).projectId);
            Assert.Equal(space, Assert.Single(Await(manager.GetAppSpacePlusBySpaceId(space))).spaceId);

            // As the studio publishes: the thumbnail goes to the project just created, then the theme is updated
            // with its URI, then the project's files are uploaded.
            var thumbnail = Await(manager.UploadSpacePlusResource(LocalFile("thumb.png", Png), null));
            // The update returns the id of the project it changed.
            Assert.Equal(bySpace, Await(manager.UpdateMapStudioTheme(bySpace, "Theme", "About", thumbnail.resourceUri, "publisher")));
            Await(manager.UploadMapStudioTheme(bySpace, LocalFile("SpaceLayer.xml", "<Document/>"), null));
            Await(manager.UploadMapStudioTheme(bySpace, LocalFile("frames.xml", "<Frames/>"), null));

            var project = Assert.Single(Await(manager.GetUserSpacePlusBySpaceId(space)));
            Assert.Equal((bySpace, "Hall", "Theme", "About", "publisher"), (project.projectId, project.projectName, project.themeName, project.themeDescription, project.publisher));
            Assert.Equal(thumbnail.resourceUri, project.themeThumbnailUri);
            // Files are listed in upload order, by their original names.
            Assert.Equal(new[] { "SpaceLayer.xml", "frames.xml" }, project.resources.Select(r => r.originalFileName));
            Assert.Equal(bySpace, Assert.Single(Await(manager.GetAppSpacePlusByProjectId(bySpace))).projectId);
        }

        [Fact]
        public void UploadedFilesResolveAndDownloadToFreeNames()
        {
            var manager = Manager();
            const string xml = "<Document><name>Lobby</name></Document>";
            var project = Await(manager.CreateSpacePlusBySpaceId("Lobby", "maker", "space-" + tag));
            var upload = Await(manager.UploadMapStudioTheme(project, LocalFile("SpaceLayer.xml", xml), null));

            var info = Await(manager.GetUserResourceDownloadInfo(upload.resourceUri));
            Assert.Equal(xml, Await(manager.GetUserXMLData(info.uri)));

            // As a published project is opened: each listed file is downloaded by its data URL into the folder.
            var file = Assert.Single(Assert.Single(Await(manager.GetUserSpacePlusBySpaceId("space-" + tag))).resources);
            var folder = Directory.CreateDirectory(Path.Combine(Dir, "theme")).FullName;
            // With the flag true, three downloads of one file get numbered names instead of
            // overwriting one another.
            var saved = Enumerable.Range(0, 3).Select(_ => Await(manager.DownloadAndSavedResource(file.dataurl, file.originalFileName, folder, true))).ToList();
            Assert.Equal(new[] { "SpaceLayer.xml", "SpaceLayer (1).xml", "SpaceLayer (2).xml" }, saved.Select(Path.GetFileName));
            Assert.All(saved, path => Assert.Equal(xml, System.IO.File.ReadAllText(path)));
            // Without the flag and with a "sub/" prefix, the result is the first file's path: the
            // same folder, with no new number.
            Assert.Equal(saved[0], Await(manager.DownloadAndSavedResource(file.dataurl, "sub/" + file.originalFileName, folder)));
        }

        [Fact]
        public void AnUploadedCatalogGivesItsLocationsAndAssets()
        {
            var manager = Manager();
            string chair = "Chair" + tag, meta = "ChairMeta" + tag;
            // Two locations: a GameObject bundle and a meta asset, each keyed by a tagged name.
            var catalog = "{\"locations\":[{\"primaryKey\":\"" + chair + "\",\"internalId\":\"chair.bundle\",\"resourceType\":\"UnityEngine.GameObject\"},"
                + "{\"primaryKey\":\"" + meta + "\",\"internalId\":\"meta.json\",\"resourceType\":\"AddressableResourceMetaSO\"}]}";
            var id = Await(manager.CreateAddressableContainer("Furniture", "Chair", chair));
            var catalogUuid = Await(manager.UploadCatalogJSON(id.ToString(), Os, LocalFile("catalog.json", catalog), null));
            Host.Await(manager.UploadAddressableResource(catalogUuid, id, Os, LocalFile("chair.bundle", new byte[10]), null).AsTask());
            Host.Await(manager.UploadAddressableResource(catalogUuid, id, Os, LocalFile("meta.json", "{}"), null).AsTask());
            var catalogUri = Await(manager.GetAddressableAsset(id, Os)).resources.First().catalogUri;

            // The catalog itself is fetched with the token header the helper adds to Addressables' requests.
            var locations = Await(manager.LoadAddressableLocations(catalogUri));
            // Sorted by key length, because "Chair" plus the 8-character tag gives 13 characters
            // against 17 for "ChairMeta" plus the tag.
            Assert.Equal(new[] { chair, meta }, locations.Select(l => l.PrimaryKey).OrderBy(k => k.Length));
            // Filtered by GameObject, only the chair's location remains.
            var prefab = Assert.Single(Await(manager.LoadAddressableLocations<GameObject>(catalogUri)));

            Assert.Equal(chair, Await(manager.LoadAddressableAsset<GameObject>(prefab, null)).name);
            var metaLocation = locations.Single(l => l.ResourceType == typeof(AddressableResourceMetaSO));
            // A progress callback is passed here, where the prefab load above passes null.
            Assert.NotNull(Await(manager.LoadAddressableAsset<AddressableResourceMetaSO>(metaLocation, p => { })));
        }

        [Fact]
        public void ARemoteImageLoadsIntoItsUiImage()
        {
            var manager = Manager();
            // A project is created first, because the resource upload goes to the project made in
            // this session.
            Await(manager.CreateSpacePlusBySpaceId("Lobby", "maker", "space-" + tag));
            var picture = Await(manager.UploadSpacePlusResource(LocalFile("picture.png", Png), null));

            // As the importer rebuilds a saved image whose picture was uploaded (export type 2).
            var go = Ui("Picture", null);
            var record = new ImageComponent { imageURL = picture.resourceUri, exportType = 2, hasImageExporter = true };
            // Process sets up the object, and DynamicProcess then loads the uploaded picture
            // through the manager.
            record.Process(go);
            Host.Await(record.DynamicProcess(manager, go).AsTask());

            var exporter = go.GetComponent<ImageExporter>();
            // The image size appears later, so it is polled for up to 3000.
            Assert.True(Host.RunUntil(() => exporter.imageSize != null, 3000));
            // 4 by 3, from the PNG header above.
            Assert.Equal(new Vector2(4, 3), exporter.imageSize.Value);
            Assert.Equal(4, go.GetComponent<Image>().sprite.texture.width);
            // The remote path is a download URL on the fixture's server.
            Assert.StartsWith(server.Url + "/download/", exporter.remotePath);
        }

        [Fact]
        public void RequestsWithoutTheirTokenAreRefused()
        {
            var owner = Manager();
            var project = Await(owner.CreateSpacePlusBySpaceId("Lobby", "maker", "space-" + tag));
            var upload = Await(owner.UploadMapStudioTheme(project, LocalFile("SpaceLayer.xml", "<Document/>"), null));
            var info = Await(owner.GetUserResourceDownloadInfo(upload.resourceUri));

            // Built with no tokens, so every request below goes out without one.
            var manager = Manager(userToken: null, appToken: null);
            // Container creation throws HttpException with 401, while the download-info and XML
            // calls throw a plain Exception whose message is the status line.
            Assert.Equal(401, Assert.Throws<HttpException>(() => Await(manager.CreateAddressableContainer("Shape", "Arrow", "Chair"))).StatusCode);
            Assert.Equal("HTTP/1.1 401 Unauthorized", Assert.Throws<Exception>(() => Await(manager.GetUserResourceDownloadInfo(upload.resourceUri))).Message);
            Assert.Equal("HTTP/1.1 401 Unauthorized", Assert.Throws<Exception>(() => Await(manager.GetUserXMLData(info.uri))).Message);

            // With the app token alone, user routes are still refused, while downloads fall back to the app token.
            manager.AddAppToken("app-token");
            Assert.Equal(401, Assert.Throws<HttpException>(() => Await(manager.CreateSpacePlusBySpaceId("Lobby", "maker", "space-" + tag))).StatusCode);
            Assert.Equal("<Document/>", Await(manager.GetUserXMLData(info.uri)));
        }

        [Fact]
        public void UnknownIdsAreRefused()
        {
            var manager = Manager();
            // An id that no test creates.
            Assert.Equal(404, Assert.Throws<HttpException>(() => Await(manager.GetAddressableAsset(987654321, Os))).StatusCode);
            Assert.Equal(404, Assert.Throws<HttpException>(() => Await(manager.UpdateMapStudioTheme("no-such-project", "Theme", "", "", ""))).StatusCode);
            Assert.Equal(404, Assert.Throws<HttpException>(() => Await(manager.UploadMapStudioTheme("no-such-project", LocalFile("a.xml", "<a/>"), null))).StatusCode);
            // Unknown resource and download URLs fail with a plain Exception carrying the 404
            // status line.
            Assert.Equal("HTTP/1.1 404 Not Found", Assert.Throws<Exception>(() => Await(manager.GetUserResourceDownloadInfo(server.Url + "/resources/unknown"))).Message);
            Assert.Equal("HTTP/1.1 404 Not Found", Assert.Throws<Exception>(() => Await(manager.GetUserXMLData(server.Url + "/download/unknown/a.xml"))).Message);

            // Resources go to the project created in this session; with none, nothing is uploaded.
            Assert.Null(Await(manager.UploadSpacePlusResource(LocalFile("thumb.png", Png), null)));
        }
    }
}
