/*
 * Exercises the project-load scene end to end through the Player: the splash and quick guide,
 * login and logout through the sign-in adapter, the place list in its two modes, project creation
 * and the File > Close return. Each test starts with player.Load and reaches objects by hierarchy
 * paths built from View, Guide, Places and Published. The player writes its log to output, and the
 * close test reads that log to see the order of scene loads.
 */
using System.IO;
using System.Linq;
using ContentStudio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vallerio.Passport;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The project-load scene as the start builds and runs it (stubs/Player, with its settings.json), driven by the
    /// user's clicks and typing; the content service runs in this process.
    /// </summary>
    public partial class ProjectLoadTests : StudioTest, IClassFixture<ContentServer>
    {
        const string View = "ProjectLoadSceneView/";
        const string Guide = View + "guideViewPrefab(Clone)/";
        /// <summary>
        /// Place buttons are clones that share one name inside the first row cell, so they are
        /// picked by "#index".
        /// </summary>
        const string Places = View + "projectListView/scroller/Container/Cell 0 to 3/";
        const string Published = View + "myPublishedProjectListView/";

        /// <summary>
        /// Captures the player's log. FileCloseGoesBackThroughTheDeinitScene clears it before the
        /// step it checks.
        /// </summary>
        readonly StringWriter output = new StringWriter();
        readonly Player player;

        public ProjectLoadTests(ContentServer server)
        {
            player = new Player(output);
        }

        public override void Dispose()
        {
            player.Dispose();
            base.Dispose();
        }

        string Text(string path) => player.Find(path).GetComponent<TMP_Text>().text;

        bool Shown(string path) => player.Find(path)?.activeInHierarchy == true;

        /// <summary>
        /// The titles of places 0 to 2 in list order; each list test expects exactly three.
        /// </summary>
        string[] PlaceTitles() => Enumerable.Range(0, 3).Select(i => Text(Places + "toProjectButtonPrefab(Clone)#" + i + "/titleTMP")).ToArray();

        /// <summary>
        /// place is the button's child index. A blank name leaves the create button disabled, so
        /// the last click then does nothing, as ABlankProjectNameCannotBeCreated shows.
        /// </summary>
        void CreateProject(int place, string name)
        {
            player.Click(Places + "toProjectButtonPrefab(Clone)#" + place + "/button");
            player.TypeInto(View + "createProjectView/nameInput", name);
            player.Click(View + "createProjectView/createButton");
        }

        [Fact]
        public void SplashShowsAndGoesAndTheQuickGuideStartsOnAFirstRun()
        {
            player.Load("ProjectLoadScene");
            // On a first run the splash and the guide's first page show together after load.
            Assert.True(Shown(View + "splashViewPrefab(Clone)"));
            Assert.Equal("환영합니다", Text(Guide + "titleText"));

            player.Click(Guide + "startBtn");
            Assert.Equal("장소 고르기", Text(Guide + "titleText"));
            // Start moves the guide to its first step, counted out of six.
            Assert.Equal("1 of 6", Text(Guide + "indexText"));

            // After 180 frames the splash object is gone, not just hidden.
            player.Frames(180);
            Assert.Null(player.Find(View + "splashViewPrefab(Clone)"));
        }

        [Fact]
        public void ClosingTheQuickGuideEndsItForLaterRuns()
        {
            player.Load("ProjectLoadScene");
            player.Click(Guide + "closeBtn");
            // Close jumps to the guide's last page, and done then removes the guide.
            Assert.Equal("끝", Text(Guide + "titleText"));
            player.Click(Guide + "doneBtn");
            Assert.Null(player.Find(Guide));

            // A second load in the same test shows neither the guide nor the splash, so closing
            // the guide is remembered across loads.
            player.Load("ProjectLoadScene");
            Assert.Null(player.Find(Guide));
            Assert.Null(player.Find(View + "splashViewPrefab(Clone)"));
        }

        [Fact]
        public void LogInAndOutThroughTheSignInService()
        {
            player.Load("ProjectLoadScene");
            player.Click(View + "showPublishedListButton/button");
            // Logged out, the published list shows its not-logged-in view.
            Assert.True(Shown(Published + "notLogInView"));

            player.Click(View + "loginButton/button");
            Assert.True(Shown(View + "loginView"));
            // The sign-in URL that was opened carries a PKCE code challenge.
            Assert.Contains("code_challenge=", Host.OpenedUrls.Last());
            player.Login("alice");
            Assert.Equal("Logout", Text(View + "loginButton/buttonText"));
            Assert.False(Shown(View + "loginView"));
            Assert.False(Shown(Published + "notLogInView"));

            // The same button logs out while logged in, and its label goes back to Login.
            player.Click(View + "loginButton/button");
            Assert.Equal("Login", Text(View + "loginButton/buttonText"));
            Assert.True(Shown(Published + "notLogInView"));
        }

        [Fact]
        public void AFailedLoginClosesTheLoginViewAndStaysLoggedOut()
        {
            player.Load("ProjectLoadScene");
            player.Click(View + "loginButton/button");
            // Fails the pending login with an error code; one frame lets the scene handle the
            // failure.
            OpenIDConnectAdapter.FailLogin("access_denied");
            player.Frames(1);
            Assert.False(Shown(View + "loginView"));
            Assert.Equal("Login", Text(View + "loginButton/buttonText"));
        }

        [Fact]
        public void ListPlacesAndCreateAProjectOpensTheStudioWithIt()
        {
            player.Load("ProjectLoadScene");
            // In the default mode places come in this order; in Korea mode the same titles come as
            // spaces, newest first.
            Assert.Equal(new[] { "북촌한옥마을", "마로니에공원", "시립미술관" }, PlaceTitles());

            CreateProject(1, "Park tour");
            Assert.Equal("XRStudioScene", SceneManager.GetActiveScene().name);
            var project = player.Asset<XRStudioSceneEnvSO>().spaceLayerPreference;
            // Creating on place index 1 records that place's place id and spot id, with the typed
            // name, in spaceLayerPreference.
            Assert.Equal(("Park tour", 1002L, 3L), (project.spaceName, project.placeId, project.spotId));
            Assert.Null(player.Find("XRStudioSceneView/loadingPopupViewPrefab(Clone)"));
            // The controller gets one POV child per point of view, and this place gives two.
            Assert.Equal(new[] { "POV_0", "POV_1" }, player.Find("XRStudioController").transform.Cast<UnityEngine.Transform>().Select(t => t.name));
        }

        [Fact]
        public void InKoreaModeTheListHoldsSpacesNewestFirstAndAProjectIsMadeOnTheSpace()
        {
            // SDK mode 2 switches the list from places to spaces. It is set before the load so the
            // scene reads it on start.
            PlayerPrefs.SetInt("MakerTokenmanagerSDKMode", 2);
            player.Load("ProjectLoadScene");
            Assert.Equal(new[] { "마로니에공원", "북촌한옥마을", "시립미술관" }, PlaceTitles());

            CreateProject(0, "Square");
            Assert.Equal("XRStudioScene", SceneManager.GetActiveScene().name);
            var project = player.Asset<XRStudioSceneEnvSO>().spaceLayerPreference;
            // Made on a space, the project records a space id in place of a place id and spot id.
            Assert.Equal(("Square", "space-marronnier"), (project.spaceName, project.spaceId));
        }

        [Fact]
        public void ABlankProjectNameCannotBeCreated()
        {
            player.Load("ProjectLoadScene");
            CreateProject(0, "   ");
            // Text of spaces only keeps the create button disabled, so the scene does not change.
            Assert.False(player.Find(View + "createProjectView/createButton").GetComponent<Button>().interactable);
            Assert.Equal("ProjectLoadScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void FileCloseGoesBackThroughTheDeinitScene()
        {
            const string Menu = "XRStudioSceneView/programBarView/";
            player.Load("ProjectLoadScene");
            CreateProject(0, "Park tour");

            player.Click(Menu + "spaceButton");
            // Close is the third menu item, at index 2.
            Assert.Equal("Close", Text(Menu + "menuContent/menuItemPrefab(Clone)#2/title"));
            player.Click(Menu + "menuContent/menuItemPrefab(Clone)#2/bgButton");
            // Cancel hides the prompt and keeps the studio open.
            player.Click("XRStudioSceneView/closePopupView/cancelButton");
            Assert.False(Shown("XRStudioSceneView/closePopupView"));
            Assert.Equal("XRStudioScene", SceneManager.GetActiveScene().name);

            player.Click(Menu + "spaceButton");
            player.Click(Menu + "menuContent/menuItemPrefab(Clone)#2/bgButton");
            // Cleared so that the match below sees only the log lines from this close.
            output.GetStringBuilder().Clear();
            player.Click("XRStudioSceneView/closePopupView/notSavedButton");
            // The deinit scene must be the first line logged and the load scene must come after
            // it, with any lines in between.
            Assert.Matches("^scene PlaceSDKDeinitScene\r?\n(.*\r?\n)*scene ProjectLoadScene", output.ToString());
            Assert.Equal("ProjectLoadScene", SceneManager.GetActiveScene().name);
            // Closing clears the project preference on the env asset.
            Assert.Null(player.Asset<XRStudioSceneEnvSO>().spaceLayerPreference);
            Assert.True(Shown(Places + "toProjectButtonPrefab(Clone)/button"));
        }
    }
}
