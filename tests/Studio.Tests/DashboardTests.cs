/*
 * Loads the `StudioSceneView` scene for each test through a `Player` and drives it with clicks and
 * typing. Nodes are found by slash-separated paths built from the constants below. Expected place
 * and spot names are fetched directly from `CustomerRepo`, so the asserts compare the views
 * against the same data. The player is disposed before the base test's own cleanup.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using VallerioXR.Place;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The dashboard scene (StudioSceneView) as the start builds and runs it, driven by the user's clicks and typing:
    /// the side menu and its views, the place list and a place's detail, the space view's edit mode and its tags.
    /// </summary>
    public class DashboardTests : StudioTest
    {
        const string Scene = "StudioSceneView/";
        /// <summary>
        /// The number after '#' picks a side-menu item: 0 is Dashboard, 1 is All Space and 2 is
        /// User, as the side-menu test shows.
        /// </summary>
        const string Menu = Scene + "sideMenuVerticalPanel/sideMenuTitleViewPerfab(Clone)#";
        const string Details = Scene + "detailBackGroundViewObject/";
        const string AllSpace = Details + "All Space/";
        const string Detail = AllSpace + "spaceDetailView/";
        const string Space = Detail + "spaceView/";
        const string Slide = Space + "slidePanelView/editSlideObj(Clone)/";

        /// <summary>
        /// `TextWriter.Null` discards whatever the player writes.
        /// </summary>
        readonly Player player = new Player(TextWriter.Null);

        public DashboardTests()
        {
            player.Load("StudioSceneView");
        }

        public override void Dispose()
        {
            player.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Unlike `Shown`, this fails if the path finds nothing or the node has no `TMP_Text`.
        /// </summary>
        string Text(string path) => player.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// A missing node counts as hidden through the null check and `== true`.
        /// </summary>
        bool Shown(string path) => player.Find(path)?.activeInHierarchy == true;

        /// <summary>
        /// Reads the text of the named child under each direct child of the node, in sibling order.
        /// </summary>
        string[] Texts(string path, string child) => player.Find(path).transform.Cast<Transform>().Select(t => t.Find(child).GetComponent<TMP_Text>().text).ToArray();

        // All Space, then the place at that row of the list.
        void OpenPlace(int row)
        {
            player.Click(Menu + "1/viewButton");
            // The row number after '#' picks a list cell, counting from 0.
            player.Click(AllSpace + "spaceScrollView/Container/allSpaceScrollCellPrefab(Clone)(Clone)#" + row + "/cellTapButton");
        }

        [Fact]
        public void TheSideMenuSwitchesTheDetailViews()
        {
            Assert.Equal(new[] { "Dashboard", "All Space", "User" }, Texts(Scene + "sideMenuVerticalPanel", "titleText"));
            Assert.True(Shown(Details + "Dashboard"));
            Assert.False(Shown(Details + "User"));

            player.Click(Menu + "2/viewButton");
            Assert.True(Shown(Details + "User"));
            Assert.False(Shown(Details + "Dashboard"));
            Assert.Equal("User", Text(Details + "User/titleText"));
            Assert.Empty(player.Errors);
        }

        [Fact]
        public void TheHideButtonNarrowsTheSideMenuAndOpensItAgain()
        {
            var bar = (RectTransform)player.Find(Scene + "sideMenuBarViewObject").transform;
            var details = (RectTransform)player.Find(Details).transform;

            // Hiding narrows the bar to 100 and moves the details' left edge with it, and hides
            // the logo and menu titles.
            player.Click(Scene + "sideMenuBarHiddenButton");
            Assert.Equal(100, bar.sizeDelta.x);
            Assert.Equal(100, details.offsetMin.x);
            Assert.False(Shown(Scene + "logoTMP"));
            Assert.False(Shown(Menu + "0/titleText"));

            // A second click restores the 260 width and shows the logo and titles.
            player.Click(Scene + "sideMenuBarHiddenButton");
            Assert.Equal(260, bar.sizeDelta.x);
            Assert.Equal(260, details.offsetMin.x);
            Assert.True(Shown(Scene + "logoTMP"));
            Assert.True(Shown(Menu + "0/titleText"));
        }

        [Fact]
        public void AllSpaceListsThePlacesAndOpensOneAndTheBreadcrumbGoesBack()
        {
            // The `ko` place names, in the order the repo returns them, are the expected row
            // titles.
            var places = Host.Await(new CustomerRepo().FetchPlaceList().AsTask()).Select(p => p.placeName.ko).ToArray();
            OpenPlace(1);
            // The two rows the list's viewport shows.
            Assert.Equal(places.Take(2), Texts(AllSpace + "spaceScrollView/Container", "title"));
            Assert.True(Shown(Detail));
            Assert.Equal(places[1], Text(Detail + "thumbnailTitle"));
            // The breadcrumb lists All Space and then the opened place.
            Assert.Equal(new[] { "All Space", places[1] }, Texts(Detail + "projectPathView", "title"));

            // Clicking the first breadcrumb returns to the list and removes every breadcrumb
            // button.
            player.Click(Detail + "projectPathView/projectPathButtonPrefabs(Clone)#0");
            Assert.False(Shown(Detail));
            Assert.True(Shown(AllSpace + "spaceScrollView"));
            Assert.Equal(0, player.Find(Detail + "projectPathView").transform.childCount);
        }

        [Fact]
        public void TheFloorListShowsThePlacesSpots()
        {
            var repo = new CustomerRepo();
            // The first place, opened below as row 0, whose spots the floor list should show.
            var place = Host.Await(repo.FetchPlaceList().AsTask())[0];
            var spots = Host.Await(repo.FetchSpotList(place.placeId).AsTask()).Select(s => s.spotName.ko);
            OpenPlace(0);
            player.Click(Detail + "exploreButton");
            // The explore view has no top bar, unlike edit mode.
            Assert.False(Shown(Space + "topMenuView/barArea"));
            player.Click(Space + "bottomMenuView/perspectiveGroup/floorSelectionButton");

            var list = player.Find(Space + "bottomMenuView/perspectiveGroup/floorSelectionButton/floorListGO");
            Assert.True(list.activeInHierarchy);
            // The floor list shows one text per spot, in the repo's order.
            Assert.Equal(spots, list.transform.Cast<Transform>().Select(t => t.GetComponent<TMP_Text>().text));
        }

        [Fact]
        public void EditOpensTheSpaceViewForEditingAndExitReturnsToExplore()
        {
            var details = (RectTransform)player.Find(Details).transform;
            // The side menu is hidden first, and edit mode still pulls the details' left edge to
            // 0.
            player.Click(Scene + "sideMenuBarHiddenButton");
            OpenPlace(0);

            player.Click(Detail + "editButton");
            Assert.True(Shown(Space + "topMenuView/barArea"));
            Assert.True(Shown(Space + "rightSideMenuView"));
            Assert.False(Shown(Detail + "exploreButton"));
            Assert.Equal(Text(Detail + "thumbnailTitle"), Text(Space + "topMenuView/placeName"));
            Assert.Equal(Vector3.one, player.Find(Space).transform.localScale);
            Assert.Equal(0, details.offsetMin.x);
            // Edit mode moves the details to the last sibling, so they draw over everything else.
            Assert.Equal(details.parent.childCount - 1, details.GetSiblingIndex());

            player.Click(Space + "topMenuView/exitButton");
            Assert.False(Shown(Space + "topMenuView/barArea"));
            Assert.False(Shown(Space + "rightSideMenuView"));
            // On exit the space view goes back to half scale.
            Assert.Equal(Vector3.one * 0.5f, player.Find(Space).transform.localScale);
        }

        [Fact]
        public void ATagIsAddedAndSavedToPlayerPrefs()
        {
            OpenPlace(0);
            player.Click(Detail + "editButton");
            player.Click(Space + "rightSideMenuView/tagButton");
            Assert.True(Shown(Space + "slidePanelView"));
            Assert.True(Shown(Space + "editOptionsView"));

            player.Click(Space + "editOptionsView/editOptionsObj(Clone)/addButton");
            player.TypeInto(Slide + "titleInput", "Gate");
            player.TypeInto(Slide + "descriptionInput", "Old wooden gate");
            // Saving stores the description under the title as a `PlayerPrefs` key, creates
            // `Tags/Gate` and removes the edit slide.
            player.Click(Slide + "saveButton");

            Assert.Equal("Old wooden gate", PlayerPrefs.GetString("Gate"));
            Assert.NotNull(player.Find("Tags/Gate"));
            Assert.Null(player.Find(Slide));
            Assert.Empty(player.Errors);
        }
    }
}
