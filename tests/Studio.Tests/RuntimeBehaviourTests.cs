using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Vallerio;
using Vallerio.SpaceMaker.Authoring;
using Xunit;
using RectTransform = UnityEngine.RectTransform;

namespace Studio.Tests
{
    /// <summary>
    /// What a scene or prefab file fills in before Awake: private serialized fields, set by name.
    /// </summary>
    static class Prefab
    {
        /// <summary>
        /// Sets a field the way a scene file would, before the component runs. It returns the
        /// target so calls can chain.
        /// </summary>
        public static T Set<T>(this T target, string field, object value)
        {
            // DeclaredOnly finds only fields declared on that exact type, so walking up BaseType
            // is what reaches a base class's private fields.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                // An auto-property keeps its value in a compiler-named backing field, so this
                // second lookup lets a serialized auto-property be set by its property name.
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? t.GetField("<" + field + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return target;
                }
            }
            // A renamed or misspelt field fails the test here instead of quietly leaving the
            // default in place.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // Every Debug message of one kind logged while the action runs.
        public static List<string> Logged(LogType type, Action action)
        {
            var messages = new List<string>();
            Application.LogCallback log = (condition, stack, t) =>
            {
                // Only the message text of the matching type is kept; the stack trace is dropped.
                if (t == type)
                    messages.Add(condition);
            };
            Application.logMessageReceived += log;
            try
            {
                action();
            }
            finally
            {
                // The handler is removed even when the action throws, so a later test's logs never
                // land in this list.
                Application.logMessageReceived -= log;
            }
            return messages;
        }
    }

    /// <summary>
    /// A link on the canvas: clicks open the URL, go to ExternalAction, or are ignored on a placed asset.
    /// </summary>
    public class UrlActionTests : StudioTest
    {
        const string Url = "https://example.test/page";

        /// <summary>
        /// The link sits under an object carrying a Canvas, as a UI link would in a scene.
        /// </summary>
        UrlAction Link(string url)
        {
            var canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            var action = Ui("Link", canvas).AddComponent<UrlAction>();
            action.Url = url;
            return action;
        }

        [Fact]
        public void AClickOpensTheUrl()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var link = Link(Url);
            Host.Frame();

            EventSystem.Click(link.gameObject);

            Assert.Equal(new[] { Url }, Host.OpenedUrls);
        }

        [Fact]
        public void AClickGoesToExternalActionInsteadOrIsIgnoredOnAPlacedAsset()
        {
            var link = Link(Url);
            var handed = new List<string>();
            link.ExternalAction = handed.Add;

            EventSystem.Click(link.gameObject);
            Assert.Equal(new[] { Url }, handed);
            Assert.Empty(Host.OpenedUrls);

            // From here on, with ExportHelper on the object, neither ExternalAction nor the URL
            // receives the click.
            link.gameObject.AddComponent<ExportHelper>();
            EventSystem.Click(link.gameObject);
            // Clearing ExternalAction still opens nothing while ExportHelper is present.
            link.ExternalAction = null;
            EventSystem.Click(link.gameObject);
            // Only the first click reached ExternalAction.
            Assert.Single(handed);
            Assert.Empty(Host.OpenedUrls);
        }

        [Fact]
        public void AnEmptyUrlWarnsAndOpensNothing()
        {
            var link = Link("");

            var warnings = Prefab.Logged(LogType.Warning, () => EventSystem.Click(link.gameObject));

            // The click logs exactly one warning with this text and opens nothing.
            Assert.Equal(new[] { "url is empty" }, warnings);
            Assert.Empty(Host.OpenedUrls);
        }
    }

    /// <summary>
    /// An image target sizes its view from the texture's aspect and the unit scale in the tracker map.
    /// </summary>
    public class TargetImageTests : StudioTest
    {
        RectTransform view;
        TargetImage target;

        // A camera with a 2x2 frustum at distance 1, so the view may use 1.3 x 1.5 of it.
        TargetImage Target()
        {
            var camera = new GameObject("Camera").AddComponent<Camera>();
            // Camera.main looks cameras up by this tag.
            camera.gameObject.tag = "MainCamera";
            // A 90° vertical field of view gives a half-height of tan 45° = 1 at distance 1, and
            // aspect 1 makes the width match, hence 2 x 2.
            camera.fieldOfView = 90;
            camera.aspect = 1;

            target = new GameObject("Target").AddComponent<TargetImage>();
            view = (RectTransform)Ui("View", target.gameObject).transform;
            // The field is filled in by its serialized name, as the prefab would fill it.
            target.Set("viewGameObject", view.gameObject);
            return target;
        }

        // The tracker map: 100 bytes of header, then the unit scale as a float.
        string Map(float unitScale)
        {
            var path = Path.Combine(Dir, "target.map");
            var bytes = new byte[120];
            // Bytes 100 to 103 hold the float, and the rest of the 120 bytes stay zero.
            BitConverter.GetBytes(unitScale).CopyTo(bytes, 100);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void ALoadedTextureSizesTheViewFromTheTrackerMap()
        {
            Target();
            var requested = new List<string>();
            var loaded = new UnityEvent<string>();
            loaded.AddListener(requested.Add);
            target.Set("updateTargetImage", loaded);
            int completed = 0;
            target.OnCompletedMeasureTargetScale = () => completed++;

            target.UpdateTargetImage("https://example.test/target.png", Map(2f));
            target.OnReceivedTextureLoaded(new Texture2D(1024, 768));
            target.MeasureViewScale();
            target.ApplyViewPose();

            Assert.Equal(new[] { "https://example.test/target.png" }, requested);
            // Only the file name is kept, not the directory.
            Assert.Equal("target.map", target.targetMapName);
            Assert.Equal(1, completed);
            // The width is the unit scale and the height follows the texture's aspect: 2 * 768 /
            // 1024 = 1.5.
            Assert.Equal(new Vector2(2f, 1.5f), target.TargetScale);
            // The fit is set by the width: 1.3 / 2 = 0.65 of the target.
            Assert.Equal(1.3f, view.sizeDelta.x, 4);
            // 1.5 * 0.65 = 0.975, which is inside the 1.5 height allowed.
            Assert.Equal(0.975f, view.sizeDelta.y, 4);
            // This is the target width over the view width: 2 / 1.3 ≈ 1.538.
            Assert.Equal(2f / 1.3f, target.TargetViewScale.x, 4);
            Assert.Equal(new Vector3(2f / 1.3f, 2f / 1.3f, 0.01f), target.transform.localScale);
            // Quaternion == compares with a tolerance, whereas Assert.Equal would use the exact
            // Equals.
            Assert.True(Quaternion.Euler(90, 0, 0) == target.transform.localRotation);
        }

        [Fact]
        public void AMissingMapOrAZeroScaleCountsAsUnitScale()
        {
            Target();

            // A zero scale counts as 1, so 400 x 200 gives 1 x 200/400 = 0.5.
            target.UpdateTargetImage("", Map(0f));
            target.OnReceivedTextureLoaded(new Texture2D(400, 200));
            Assert.Equal(new Vector2(1f, 0.5f), target.TargetScale);

            target.UpdateTargetImage("", Path.Combine(Dir, "missing.map"));
            // A missing map file warns once and counts as unit scale, so 300 x 600 gives 1 x 2.
            var warnings = Prefab.Logged(LogType.Warning, () => target.OnReceivedTextureLoaded(new Texture2D(300, 600)));
            Assert.Single(warnings);
            Assert.Equal(new Vector2(1f, 2f), target.TargetScale);
        }

        [Fact]
        public void ARestoredTargetKeepsItsStoredSizeAndTheViewScaleWaitsForAMeasure()
        {
            Target();
            view.sizeDelta = new Vector2(10, 20);
            target.TargetScale = new Vector2(1, 1);
            // With no texture loaded yet, measuring leaves the view scale at one rather than 1/10
            // x 1/20.
            target.MeasureViewScale();
            Assert.Equal(Vector2.one, target.TargetViewScale);

            // With NeedToAdjust set, the stored size replaces the fit to the camera, and
            // TargetScale stays 1 x 1 despite the 1024 x 768 texture.
            target.NeedToAdjust = true;
            target.TargetViewSizeDelta = new Vector2(40, 30);
            target.OnReceivedTextureLoaded(new Texture2D(1024, 768));
            target.MeasureViewScale();

            Assert.Equal(new Vector2(40, 30), view.sizeDelta);
            // The view scale is TargetScale over the stored size: 1/40 and 1/30.
            Assert.Equal(new Vector2(1f / 40, 1f / 30), target.TargetViewScale);
        }
    }

    /// <summary>
    /// The tour layer's frames and the space layer's preferences come back from a saved file.
    /// </summary>
    public class LayerSaveTests : StudioTest
    {
        [Fact]
        public void TourFramesAndSpacePreferencesSurviveASaveAndLoad()
        {
            var root = new GameObject("Space");
            var turns = new List<Quaternion> { Quaternion.Euler(0, 30, 0), Quaternion.Euler(10, 0, 0) };
            var frame = new AutoPlayFrame("Entrance", "The door", new Vector3(1, 2, 3), 1.5f, turns, AutoPlayFrameTransitionMode.SlideShow, 4f);
            frame.ChangeIndex(2);
            frame.SetThumbnailLocalPath("/tmp/entrance.png");
            var tour = new GameObject("Tour").AddComponent<AutoPlayLayer>();
            tour.transform.SetParent(root.transform, false);
            tour.SetAutoPlayFrames(new List<AutoPlayFrame> { frame });

            var space = new GameObject("Layer").AddComponent<SpaceLayer>();
            space.transform.SetParent(root.transform, false);
            space.SetStudioProjectPreference(new SpaceLayerPreference("abc", "s1", "Lobby"));
            space.SetSavedProject(new DateTime(2024, 5, 6, 7, 8, 9));
            space.SetPublishedSpacePlusId("p-9");
            space.SetStartPosition("Door", new Vector3(4, 5, 6), Quaternion.Euler(0, 90, 0));
            Host.Frame();

            var path = Path.Combine(Dir, "space.xml");
            var exporter = new GameObject("Exporter").AddComponent<ContentStudioExporter>();
            Host.Await(exporter.SaveToAsset(RxJob.Build(), root, path, "tester", AuthoringVersionHelper.version).AsTask());
            Host.Reset();
            var importer = new GameObject("Importer").AddComponent<ContentStudioImporter>();
            var loaded = Host.Await(importer.LoadToAssetAsync(new GameObject("Loaded"), path).AsTask());

            // Children are found by name, so the save must keep "Tour" and "Layer".
            var loadedFrame = Assert.Single(loaded.transform.Find("Tour").GetComponent<AutoPlayLayer>().playFrames);
            Assert.Equal(2, loadedFrame.index);
            Assert.Equal("Entrance", loadedFrame.frameName);
            Assert.Equal("The door", loadedFrame.frameDescription);
            Assert.Equal("/tmp/entrance.png", loadedFrame.thumbNailPath);
            // isPublish was never set and comes back false.
            Assert.False(loadedFrame.isPublish);
            Assert.Equal(new Vector3(1, 2, 3), loadedFrame.framePosition);
            Assert.Equal(1.5f, loadedFrame.rotationDuration);
            // Vector3 and Quaternion Equals compare components exactly, so the file must carry the
            // floats without loss.
            Assert.Equal(turns, loadedFrame.quaternions);
            Assert.Equal(AutoPlayFrameTransitionMode.SlideShow, loadedFrame.transitionMode);
            Assert.Equal(4f, loadedFrame.waitUntilNextTime);

            var preference = loaded.transform.Find("Layer").GetComponent<SpaceLayer>().spaceLayerPreference;
            Assert.Equal("Lobby", preference.spaceName);
            // The folder name joins the second constructor argument and the first with an
            // underscore, so "s1" and "abc" give "s1_abc".
            Assert.Equal("s1_abc", preference.LocalFolderName);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), preference.savedDate);
            Assert.Equal("p-9", preference.publishSpacePlusId);
            Assert.Equal("Door", preference.startPOVName);
            Assert.Equal(new Vector3(4, 5, 6), preference.startPosition);
            Assert.Equal(Quaternion.Euler(0, 90, 0), preference.startRotation);
        }
    }
}
