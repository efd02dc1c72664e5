/*
 * Tests the check sheet entry component and the guide that hides a check sheet's label. An entry
 * bound with `SetTextAtCheckSheet` shows the item's name in its input field and registers the item
 * as its identity with the `CheckSheetWatcher` singleton. A click goes to `ExecuteAction`, to
 * `ExternalAction`, or to a warning, and entries drop out of the watcher when disabled or
 * destroyed. The guide tests lay out a box with `MaintainBoxLayout`, ratio and anchor controls and
 * a `CheckSheetGuide`. Resizer events are recorded in lists and applied to the box's size, so each
 * test can check the widths the guide asks for.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Graphics;
using Xunit;
using RectTransform = UnityEngine.RectTransform;

namespace Studio.Tests
{
    /// <summary>
    /// Check sheet entries bound to identities, the shared watcher, and the guide that hides the label.
    /// </summary>
    public class CheckSheetTests : StudioTest
    {
        // The player's first frame clears the watcher, as a new play session does.
        public CheckSheetTests()
        {
            Host.Frame();
        }

        /// <summary>
        /// The item serves as an identity: its name is what `GetTitle` returns, as the first test
        /// checks against the watcher.
        /// </summary>
        static CheckSheetResponseItem Item(long id, string name) => new CheckSheetResponseItem { id = id, name = name };

        static IDictionary<long, ICheckSheetIdentity> Watched
        {
            get
            {
                // A snapshot copy, so a value taken earlier is not changed by later additions to
                // or removals from the watcher.
                var copy = new Dictionary<long, ICheckSheetIdentity>();
                foreach (var pair in CheckSheetWatcher.Instance.Identities)
                    copy.Add(pair.Key, pair.Value);
                return copy;
            }
        }

        // An entry with its input field, as the check sheet prefab holds it.
        CheckSheetItemAction Entry(string name, GameObject parent)
        {
            var entry = Ui(name, parent);
            var input = Ui("Input", entry).AddComponent<TMP_InputField>();
            var action = entry.AddComponent<CheckSheetItemAction>();
            // The entry writes the bound item's name through this field, which the tests read
            // back.
            action.InputField = input;
            return action;
        }

        [Fact]
        public void ClickingABoundEntryRunsItsActionWhileTheWatcherTracksIt()
        {
            var entry = Entry("Entry", Ui("Sheet", null));
            var executed = new List<long>();
            // On a click, the entry passes the bound identity's id to this callback.
            entry.ExecuteAction = executed.Add;

            // Binding sets the text and adds identity 7 to the watcher before any click.
            entry.SetTextAtCheckSheet(Item(7, "Helmet"));
            EventSystem.Click(entry.gameObject);

            Assert.Equal(new[] { 7L }, executed);
            Assert.Equal("Helmet", entry.InputField.text);
            Assert.Equal("Helmet", Watched[7].GetTitle());

            // `Object.Destroy` takes effect at the end of the frame, so the frame has to run
            // before the watcher is checked.
            Object.Destroy(entry.gameObject);
            Host.Frame();
            Assert.Empty(Watched);
        }

        [Fact]
        public void AClickGoesToExternalActionOrWarnsWhenUnboundAndIsIgnoredOnAPlacedAsset()
        {
            // An entry with no bound item has the id -1, shown by the external action below.
            var entry = Entry("Entry", null);
            var executed = new List<long>();
            var handed = new List<long>();
            entry.ExecuteAction = executed.Add;

            // Unbound with only `ExecuteAction` set, a click runs nothing and logs a single
            // warning.
            var warnings = Prefab.Logged(LogType.Warning, () => EventSystem.Click(entry.gameObject));
            Assert.Equal(new[] { "Identity is INVALID_ID" }, warnings);

            // With `ExternalAction` set, the click goes there even unbound, carrying -1.
            entry.ExternalAction = handed.Add;
            EventSystem.Click(entry.gameObject);
            Assert.Equal(new[] { -1L }, handed);

            // An `ExportHelper` on the entry makes later clicks do nothing: `handed` stays at one
            // call and `executed` stays empty even after binding id 3.
            entry.gameObject.AddComponent<ExportHelper>();
            entry.SetTextAtCheckSheet(Item(3, "Gloves"));
            EventSystem.Click(entry.gameObject);
            Assert.Single(handed);
            Assert.Empty(executed);
        }

        [Fact]
        public void DisablingDropsAnEntryFromTheWatcherUnlessItIsUnderAnExportRoot()
        {
            var loose = Entry("Loose", null);
            var exported = Entry("Exported", Ui("Root", null));
            // The `ExportRoot` sits on the entry's parent, not on the entry itself.
            exported.transform.parent.gameObject.AddComponent<ExportRoot>();
            var unwatched = Entry("Unwatched", null);
            // With `UseWatcher` off, binding id 3 never reaches the watcher, so only 1 and 2 are
            // listed.
            unwatched.UseWatcher = false;
            loose.SetTextAtCheckSheet(Item(1, "One"));
            exported.SetTextAtCheckSheet(Item(2, "Two"));
            unwatched.SetTextAtCheckSheet(Item(3, "Three"));
            Assert.Equal(new long[] { 1, 2 }, Watched.Keys);

            // Disabling removes id 1, while id 2 survives because its entry is under the export
            // root.
            loose.gameObject.SetActive(false);
            exported.gameObject.SetActive(false);
            Assert.Equal(new long[] { 2 }, Watched.Keys);

            // Re-enabling registers the loose entry's identity again.
            loose.gameObject.SetActive(true);
            Assert.Contains(1L, Watched.Keys);
        }

        [Fact]
        public void SolvingTakesTheWatchersIdentityForTheIdOrRegistersItsOwn()
        {
            var entry = Entry("Entry", null);
            // `Solve` looks up the watcher by `Identity.Value`, so the id is set apart from the
            // item.
            entry.Identity.Value = 5;
            entry.CheckSheetIdentity = Item(5, "Old");
            CheckSheetWatcher.Instance.TryAdd(Item(5, "First"));
            // A second identity with the same id replaces the first.
            var current = Item(5, "New");
            // The watcher now holds "New" for id 5, replacing "First".
            CheckSheetWatcher.Instance.TryAdd(current);

            // The watcher's item wins over the entry's own "Old" and its name is written to the
            // field.
            entry.Solve();
            Assert.Same(current, entry.CheckSheetIdentity);
            Assert.Equal("New", entry.InputField.text);

            var other = Entry("Other", null);
            other.Identity.Value = 6;
            other.CheckSheetIdentity = Item(6, "Own");
            // The watcher has nothing for id 6, so `Solve` registers the entry's own item.
            other.Solve();
            Assert.Equal("Own", Watched[6].GetTitle());

            // Clearing an entry leaves its identity with the watcher; removing goes by id alone.
            other.SetTextAtCheckSheet(null);
            // Clearing resets the id to -1 and empties the text.
            Assert.Equal(-1L, other.Identity.Value);
            Assert.Equal("", other.InputField.text);
            Assert.Contains(6L, Watched.Keys);
            // A different item object with id 6 is enough to remove it.
            CheckSheetWatcher.Instance.Remove(Item(6, "Someone else"));
            Assert.DoesNotContain(6L, Watched.Keys);
        }

        [Fact]
        public void TheActionsOfASheetAreFoundByIdIncludingHiddenOnesAndTheFirstOfADuplicate()
        {
            var sheet = Ui("Sheet", null);
            var first = Entry("First", sheet);
            var hidden = Entry("Hidden", sheet);
            var duplicate = Entry("Duplicate", sheet);
            // This entry stays unbound at -1 and is left out of the result, so the count is 2.
            Entry("Unbound", sheet);
            first.Identity.Value = 1;
            hidden.Identity.Value = 2;
            hidden.gameObject.SetActive(false);
            duplicate.Identity.Value = 1;

            // The walk includes the inactive entry, and for id 1 the earlier sibling is kept over
            // the later duplicate.
            var actions = CheckSheetItemAction.GetActionsDictionary(sheet);

            Assert.Equal(2, actions.Count);
            Assert.Same(first, actions[1]);
            Assert.Same(hidden, actions[2]);
        }

        // ---- the guide ----

        RectTransform box, first, second, handle, anchorThumb;
        GameObject label;
        CheckSheetGuide guide;
        readonly List<float> rightResizes = new List<float>();
        readonly List<float> leftResizes = new List<float>();

        // The check sheet box as its prefab lays it out: a checkbox pane and a label pane split at 0.3
        // by a ratio handle, an anchor thumb, and resizers that move the box's right or left edge.
        void Guide(float width)
        {
            var canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            box = Rect(Ui("CheckSheet", canvas), Vector2.one * 0.5f, Vector2.one * 0.5f, new Vector2(width, 50));
            // The pivot sits on the left edge for a positive width and on the right edge for a
            // negative one.
            box.pivot = new Vector2(width > 0 ? 0 : 1, 0.5f);
            // The check pane spans 0 to 0.3 of the box and the label pane 0.3 to 1.
            first = Rect(Ui("Check", box.gameObject), Vector2.zero, new Vector2(0.3f, 1), Vector2.zero);
            second = Rect(Ui("Label", box.gameObject), new Vector2(0.3f, 0), Vector2.one, Vector2.zero);
            label = Ui("Text", second.gameObject);
            var text = label.AddComponent<TextMeshProUGUI>();
            var ratio = Rect(Ui("Ratio", box.gameObject), Vector2.zero, Vector2.one, Vector2.zero);
            // The ratio control works along X, and its thumb is the handle the tests watch.
            ratio.gameObject.AddComponent<RatioPropertyControl>().Set("applyAxis", Axis.X);
            handle = (RectTransform)Ui("Handle", ratio.gameObject).transform;
            ratio.GetComponent<RatioPropertyControl>().Set("thumb", handle.gameObject);
            var anchor = Rect(Ui("Anchor", box.gameObject), Vector2.zero, Vector2.one, Vector2.zero);
            anchorThumb = (RectTransform)Ui("Thumb", anchor.gameObject).transform;
            // An off-centre thumb, so the tests can check that its world position survives
            // resizing.
            anchorThumb.anchoredPosition = new Vector2(30, 10);
            var anchorControl = anchor.gameObject.AddComponent<AnchorPropertyControl>().Set("thumb", anchorThumb.gameObject);

            var layout = box.gameObject.AddComponent<MaintainBoxLayout>()
                .Set("firstLayoutObject", first.gameObject).Set("secondLayoutObject", second.gameObject)
                .Set("ratioControlObject", handle.gameObject).Set("canvas", canvas.GetComponent<Canvas>());
            var right = new UnityEvent<Vector2>();
            // Each listener records the delta and grows the box by it, so the layout sees the new
            // width.
            right.AddListener(delta =>
            {
                rightResizes.Add(delta.x);
                box.sizeDelta += delta;
            });
            var left = new UnityEvent<Vector2>();
            left.AddListener(delta =>
            {
                leftResizes.Add(delta.x);
                box.sizeDelta += delta;
            });
            guide = box.gameObject.AddComponent<CheckSheetGuide>()
                .Set("maintainBoxLayout", layout).Set("anchorPropertyControl", anchorControl).Set("text", text)
                .Set("rightResizerActor", right).Set("leftResizerActor", left);
            // The frame runs the components' `Start`, which places the ratio handle.
            Host.Frame();
        }

        static RectTransform Rect(GameObject go, Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.sizeDelta = sizeDelta;
            return rt;
        }

        [Fact]
        public void HidingTheLabelShrinksTheBoxAndShowingItGivesTheWidthBack()
        {
            Guide(300);
            // A 300-wide box split at 0.3 puts the handle 0.3 × 300 = 90 from the left pivot.
            Assert.Equal(90f, handle.anchoredPosition.x, 3);
            var thumbSpot = anchorThumb.position;

            // Hiding asks the right resizer for -210, the label pane's 0.7 × 300, leaving a
            // 90-wide box that the check pane fills.
            guide.SetCheckSheetTextType(false);

            Assert.False(label.activeSelf);
            Assert.False(handle.gameObject.activeSelf);
            Assert.Equal(new[] { -210f }, rightResizes);
            Assert.Equal(90f, box.sizeDelta.x, 3);
            Assert.Equal(Vector2.one, first.anchorMax);
            Assert.True(thumbSpot == anchorThumb.position);

            // Showing asks for +210 back, restores the 0.3 split and the handle at 90, and leaves
            // the left resizer unused.
            guide.SetCheckSheetTextType(true);

            Assert.True(label.activeSelf);
            Assert.True(handle.gameObject.activeSelf);
            Assert.Equal(new[] { -210f, 210f }, rightResizes);
            Assert.Equal(300f, box.sizeDelta.x, 3);
            Assert.Equal(0.3f, first.anchorMax.x, 4);
            Assert.Equal(0.3f, second.anchorMin.x, 4);
            Assert.Equal(90f, handle.anchoredPosition.x, 3);
            Assert.True(thumbSpot == anchorThumb.position);
            Assert.Empty(leftResizes);
        }

        [Fact]
        public void ANegativeWidthMovesTheLeftEdgeAndARepeatedOrCollapsedHideResizesNothing()
        {
            // With a negative width the left resizer is used: hiding sends +210 and showing sends
            // -210.
            Guide(-300);
            guide.SetCheckSheetTextType(false);
            // A second hide in a row sends nothing, so only two deltas are recorded.
            guide.SetCheckSheetTextType(false);
            guide.SetCheckSheetTextType(true);

            Assert.Equal(new[] { 210f, -210f }, leftResizes);
            Assert.Equal(0.3f, first.anchorMax.x, 4);
            Assert.Empty(rightResizes);

            leftResizes.Clear();
            // With the handle already inactive, hiding still hides the label but resizes nothing.
            handle.gameObject.SetActive(false);
            guide.SetCheckSheetTextType(false);
            Assert.False(label.activeSelf);
            Assert.Empty(leftResizes);
        }
    }
}
