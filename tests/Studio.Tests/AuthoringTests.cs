using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vallerio;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Graphics;
using Xunit;
using RectTransform = UnityEngine.RectTransform;

namespace Studio.Tests
{
    /// <summary>
    /// Save a hierarchy to XML with ContentStudioExporter and read it back with ContentStudioImporter.
    /// </summary>
    public class AuthoringTests : StudioTest
    {
        const string Url = "https://example.test/page";

        string SavePath => Path.Combine(Dir, "scene.xml");

        // A canvas holding a text, an image with an exporter, a square figure, a link button, a
        // placed asset with an ignored child, and a plain 3D object.
        GameObject BuildScene(string picturePath)
        {
            var root = Ui("Root", null);
            root.AddComponent<Canvas>().sortingOrder = 7;

            var title = Ui("Title", root);
            var text = title.AddComponent<TextMeshProUGUI>();
            text.text = "Hello";
            text.fontSize = 42;
            var titleRect = (RectTransform)title.transform;
            titleRect.anchoredPosition = new Vector2(10, 20);
            titleRect.sizeDelta = new Vector2(300, 50);

            var picture = Ui("Picture", root);
            var exporter = picture.AddComponent<ImageExporter>();
            exporter.SetTargetImage(picture.AddComponent<Image>());
            exporter.LoadLocalImage(picturePath);

            var shape = Ui("Shape", root).AddComponent<SquareGraphics>();
            shape.color = Color.red;
            shape.BorderColor = Color.blue;
            shape.BorderWidth = 3;

            var link = Ui("Link", root);
            var action = link.AddComponent<UrlAction>();
            action.Url = Url;
            link.AddComponent<Button>().onClick.AddPersistentListener(action, nameof(UrlAction.DoExecute));

            var placed = Ui("Placed", root);
            placed.AddComponent<ExportHelper>().SetAssetType(AssetType.Text);
            placed.AddComponent<TextMeshProUGUI>().text = "Placed";
            Ui("Ignored", placed).AddComponent<ExportIgnore>();

            var anchor = new GameObject("Anchor3D");
            anchor.transform.SetParent(root.transform, false);
            anchor.transform.localPosition = new Vector3(1, 2, 3);
            anchor.transform.localRotation = Quaternion.Euler(0, 90, 0);
            anchor.transform.localScale = Vector3.one * 2;
            return root;
        }

        string WritePicture()
        {
            // PNG signature and IHDR for a 4x3 picture; the stand-in reads the size from the header.
            var path = Path.Combine(Dir, "picture.png");
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 3, 8, 6, 0, 0, 0, 0, 0, 0, 0 });
            return path;
        }

        /// <summary>
        /// Blocks until the save has finished. The job is handed back so the caller can check
        /// IsDone and Exception.
        /// </summary>
        RxJob Save(GameObject root)
        {
            var job = RxJob.Build();
            var exporter = new GameObject("Exporter").AddComponent<ContentStudioExporter>();
            Host.Await(exporter.SaveToAsset(job, root, SavePath, "tester", AuthoringVersionHelper.version).AsTask());
            return job;
        }

        static ContentStudioImporter Importer() => new GameObject("Importer").AddComponent<ContentStudioImporter>();

        [Fact]
        public void SaveWritesEveryNodeButTheIgnoredOne()
        {
            var picture = WritePicture();
            var root = BuildScene(picture);
            Host.RunFrames(2);

            var job = Save(root);

            Assert.True(job.IsDone);
            var xml = XDocument.Load(SavePath);
            Assert.Equal("Document", xml.Root.Name.LocalName);
            Assert.Equal("http://www.vendor.example", xml.Root.Name.NamespaceName);
            var names = xml.Descendants().Where(e => e.Name.LocalName == "name").Select(e => e.Value).ToList();
            // Root comes first and its children follow in sibling order. "Ignored" carries
            // ExportIgnore and must not appear, and neither must the Exporter object, which is not
            // under Root.
            Assert.Equal(new[] { "Root", "Title", "Picture", "Shape", "Link", "Placed", "Anchor3D" }, names);
            Assert.Contains(xml.Descendants(), e => e.Attributes().Any(a => a.Name.LocalName == "type" && a.Value == "TextNode"));
            Assert.Contains(xml.Descendants(), e => e.Name.LocalName == "imageURL" && e.Value == picture);
            Assert.Contains(xml.Descendants(), e => e.Name.LocalName == "Url" && e.Value == Url);
        }

        [Fact]
        public void LoadRebuildsTheSavedHierarchy()
        {
            var picture = WritePicture();
            Host.RunFrames(1);
            Save(BuildScene(picture));
            // Reset between save and load, so the objects checked below come from the file and not
            // from the ones BuildScene made.
            Host.Reset();

            var parent = new GameObject("Loaded");
            var loaded = Host.Await(Importer().LoadToAssetAsync(parent, SavePath).AsTask());

            Assert.Equal("Root", loaded.name);
            // The loaded hierarchy hangs under the parent given to the importer, not at the scene
            // root.
            Assert.Same(parent.transform, loaded.transform.parent);
            Assert.Equal(new[] { "Title", "Picture", "Shape", "Link", "Placed", "Anchor3D" },
                Enumerable.Range(0, loaded.transform.childCount).Select(i => loaded.transform.GetChild(i).name));
            Assert.Equal(7, loaded.GetComponent<Canvas>().sortingOrder);

            var title = loaded.transform.Find("Title");
            Assert.Equal("Hello", title.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(42, title.GetComponent<TextMeshProUGUI>().fontSize);
            Assert.Equal(new Vector2(10, 20), ((RectTransform)title).anchoredPosition);
            Assert.Equal(new Vector2(300, 50), ((RectTransform)title).sizeDelta);

            var pictureExporter = loaded.transform.Find("Picture").GetComponent<ImageExporter>();
            Assert.Equal(picture, pictureExporter.imagePath);
            // The picture's size is known only after the load has returned, so frames run until it
            // is set. The run gives up at the limit of 600, and the assert then fails.
            Assert.True(Host.RunUntil(() => pictureExporter.imageSize != null, 600));
            // 4 by 3 is the size written into the header by WritePicture.
            Assert.Equal(new Vector2(4, 3), pictureExporter.imageSize.Value);

            var shape = loaded.transform.Find("Shape").GetComponent<SquareGraphics>();
            Assert.Equal(Color.red, shape.color);
            Assert.Equal(Color.blue, shape.BorderColor);
            Assert.Equal(3, shape.BorderWidth);

            var link = loaded.transform.Find("Link");
            Assert.Equal(Url, link.GetComponent<UrlAction>().Url);
            // The click must reach the listener rebuilt from the saved record, which opens the URL
            // through Host.
            link.GetComponent<Button>().onClick.Invoke();
            Assert.Contains(Url, Host.OpenedUrls);

            var placed = loaded.transform.Find("Placed");
            Assert.Equal("Placed", placed.GetComponent<TextMeshProUGUI>().text);
            // The ExportIgnore child was never written, so the loaded "Placed" has no children.
            Assert.Equal(0, placed.childCount);

            var anchor = loaded.transform.Find("Anchor3D");
            // Anchor3D began as a plain GameObject and must load back without a RectTransform.
            Assert.Null(anchor.GetComponent<RectTransform>());
            Assert.Equal(new Vector3(1, 2, 3), anchor.localPosition);
            // The angles come back through a quaternion, so they are compared with Vector3's ==
            // rather than with exact equality.
            Assert.True(new Vector3(0, 90, 0) == anchor.localEulerAngles);
            Assert.Equal(Vector3.one * 2, anchor.localScale);
        }

        [Fact]
        public void OneComponentRecordIsReadFromAFileOrFromText()
        {
            Host.RunFrames(1);
            Save(BuildScene(WritePicture()));
            var importer = Importer();

            Assert.Equal(7, importer.LoadComponentFromFile<CanvasComponent>(SavePath).sortingOrder);
            Assert.Equal(7, importer.LoadComponentFromData<CanvasComponent>(File.ReadAllText(SavePath)).sortingOrder);
            // Only the root node's records are searched.
            Assert.Null(importer.LoadComponentFromFile<UrlActionComponent>(SavePath));
        }

        [Fact]
        public void AMissingOrMalformedFileIsReported()
        {
            var importer = Importer();
            var missing = Path.Combine(Dir, "missing.xml");

            var thrown = Assert.ThrowsAny<Exception>(() => Host.Await(importer.LoadToAssetAsync(new GameObject("Loaded"), missing).AsTask()));
            Assert.Equal("LoadToAsset fail !!!", thrown.Message);

            var job = RxJob.Build();
            // The job form reports the failure on the job instead of throwing: the job is done and
            // carries the exception.
            importer.LoadToAsset(job, new GameObject("Loaded"), missing);
            Assert.True(job.IsDone);
            Assert.NotNull(job.Exception);

            Assert.Null(importer.LoadComponentFromFile<CanvasComponent>(missing));
            Assert.Null(importer.LoadComponentFromData<CanvasComponent>(""));

            // The node is never closed. Read throws on this, while LoadComponentFromFile gives
            // null for a missing file.
            File.WriteAllText(SavePath, "<Document xmlns=\"http://www.vendor.example\"><node>");
            Assert.Throws<InvalidOperationException>(() => importer.Read(SavePath));
        }
    }
}
