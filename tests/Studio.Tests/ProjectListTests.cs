/*
 * Drives the studio through the Player to check the saved and published project lists on the load
 * scene. Each test makes a project with NewProject, then saves it with FileMenu or publishes it
 * with Publish, and leaves the studio with CloseWithoutSaving. It then opens the project from its
 * list row and checks the active scene and the env asset's state and folders. The helpers must run
 * in that order, because the studio's menu and upload paths exist only while a project is open.
 * Every path is built from the View, Studio and Upload prefixes, so they must match the scene
 * hierarchy's object names.
 */
using System.IO;
using System.Linq;
using ContentStudio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// Saved and published projects as the start runs them (stubs/Player): made by the studio's own File > Save and
    /// publish, listed on the project-load scene and opened from there; the content service runs in this process.
    /// </summary>
    public partial class ProjectListTests : StudioTest, IClassFixture<ContentServer>
    {
        const string View = "ProjectLoadSceneView/";
        /// <summary>
        /// Row paths are relative to the scroller's container, and rows are named "Cell N", so a
        /// missing Cell 1 means the list holds exactly one project.
        /// </summary>
        const string Saved = View + "myProjectListView/scroller/Container/";
        const string Published = View + "myPublishedProjectListView/scroller/Container/";
        const string Studio = "XRStudioSceneView/";
        const string Upload = Studio + "uploadProjectView/";

        readonly Player player;

        public ProjectListTests(ContentServer server)
        {
            // Output goes to TextWriter.Null because these tests read scene state, not the
            // player's log. The server fixture only has to be running, so it is not kept.
            player = new Player(TextWriter.Null);
        }

        public override void Dispose()
        {
            player.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// A property, so each read asks the player for the asset again instead of holding one
        /// reference across scene changes.
        /// </summary>
        XRStudioSceneEnvSO Env => player.Asset<XRStudioSceneEnvSO>();

        string Text(string path) => player.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Null-tolerant: a path that finds no object counts as hidden instead of throwing, unlike
        /// Text.
        /// </summary>
        bool Shown(string path) => player.Find(path)?.activeInHierarchy == true;

        static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Sorted by path so two folders compare entry by entry. Each entry joins the file name and
        /// its full text, so equal arrays mean the same top-level names with the same contents;
        /// subfolders are not included.
        /// </summary>
        static string[] Files(string folder) => Directory.GetFiles(folder).OrderBy(f => f).Select(f => Path.GetFileName(f) + ":" + File.ReadAllText(f)).ToArray();

        // The start with the quick guide closed, logged in if asked, and a new project made on the first place.
        void NewProject(bool login)
        {
            player.Load("ProjectLoadScene");
            player.Click(View + "guideViewPrefab(Clone)/closeBtn");
            player.Click(View + "guideViewPrefab(Clone)/doneBtn");
            if (login)
            {
                player.Click(View + "loginButton/button");
                player.Login("alice");
            }
            // The first place button in the first row of places.
            player.Click(View + "projectListView/scroller/Container/Cell 0 to 3/toProjectButtonPrefab(Clone)/button");
            player.TypeInto(View + "createProjectView/nameInput", "Hanok walk");
            player.Click(View + "createProjectView/createButton");
        }

        void FileMenu(string item)
        {
            const string Menu = Studio + "programBarView/";
            player.Click(Menu + "spaceButton");
            // Menu items are clones with one shared name, so the item is addressed by child index.
            // The index of the one whose title matches is appended after '#', and an unknown title
            // gives index -1.
            var items = player.Find(Menu + "menuContent").transform.Cast<UnityEngine.Transform>().ToList();
            player.Click(Menu + "menuContent/menuItemPrefab(Clone)#" + items.FindIndex(t => t.Find("title").GetComponent<TMP_Text>().text == item) + "/bgButton");
        }

        void CloseWithoutSaving()
        {
            FileMenu("Close");
            // Answers the close prompt with the not-saved choice, which returns to the load scene
            // without saving again.
            player.Click(Studio + "closePopupView/notSavedButton");
        }

        // The upload form filled in and sent; true once the result says it is published.
        bool Publish()
        {
            player.TypeInto(Upload + "creatorNameInput", "Alice");
            player.TypeInto(Upload + "spacePlusNameInput", "Hanok tour");
            player.Click(Upload + "uploadButton");
            // The RunUntil result is ignored, so only the result text read next decides the return
            // value.
            Host.RunUntil(() => Shown(Upload + "resultPanel"), 3000);
            // Compared with the exact published message; any other text makes Publish return
            // false.
            var published = Text(Upload + "resultPanel/resultText") == "게시했습니다.";
            // The panel is closed so that later clicks reach the studio views.
            player.Click(Upload + "resultPanel/closeButton");
            return published;
        }

        [Fact]
        public void ASavedProjectIsListedAndOpens()
        {
            NewProject(login: false);
            FileMenu("Save");
            var folder = Env.savedProjectFolderPath;
            // The project folder sits directly under persistentDataPath/SavedProjects, with one
            // folder per project.
            Assert.Equal(Path.Combine(Application.persistentDataPath, "SavedProjects"), Path.GetDirectoryName(folder));
            // A folder that holds no project file is passed over.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(folder), "Unfinished"));
            CloseWithoutSaving();

            player.Click(View + "showSavedListButton/button");
            Assert.Empty(player.Errors);
            Assert.Equal("Hanok walk", Text(Saved + "Cell 0/projectNameTMP"));
            // Only one row exists: the Unfinished folder made above gets no cell and, as checked
            // above, logs no error.
            Assert.Null(player.Find(Saved + "Cell 1"));
            player.Click(Saved + "Cell 0/cellButton");
            Assert.Equal("XRStudioScene", Scene);
            // State and folder are compared as one tuple: the project opens in Save state from the
            // same folder it was saved to.
            Assert.Equal((XRStudioSceneEnvSO.ProjectState.Save, folder), (Env.currentState, Env.savedProjectFolderPath));
            Assert.Null(player.Find(Studio + "loadingPopupViewPrefab(Clone)"));

            // Saved again, the project's earlier files go to its history folder.
            FileMenu("Save");
            // The second save moves the first save's files into history, and this project's first
            // save leaves three of them there.
            Assert.Equal(3, Directory.GetFiles(Path.Combine(folder, "history")).Length);
        }

        [Fact]
        public void APublishedProjectIsListedAndOpens()
        {
            NewProject(login: false);
            FileMenu("Save");
            player.Click(Studio + "toolBarView/publishButton");
            // Logged out, the publish button shows the login popup instead of the upload panel.
            Assert.False(Shown(Upload + "panel"));
            player.Click(Studio + "loginPopupView(Clone)/proceedBtn");
            player.Login("alice");
            Assert.True(Publish());
            // Publishing saves once more and then drops the history of saves.
            var saved = Env.savedProjectFolderPath;
            Assert.False(Directory.Exists(Path.Combine(saved, "history")));
            CloseWithoutSaving();

            player.Click(View + "showPublishedListButton/button");
            Assert.Equal("Hanok tour", Text(Published + "Cell 0/projectNameTMP"));
            player.Click(Published + "Cell 0/cellButton");
            Assert.Equal("XRStudioScene", Scene);
            Assert.Equal(XRStudioSceneEnvSO.ProjectState.Publish, Env.currentState);
            // The published folder holds the same top-level files, with the same text, as the
            // saved folder it was published from.
            Assert.Equal(Files(saved), Files(Env.publisedProjectFolderPath));
            // A project opened from the published list cannot be published again, because its
            // publish button is hidden.
            Assert.False(Shown(Studio + "toolBarView/publishButton"));
            Assert.Null(player.Find(Studio + "loadingPopupViewPrefab(Clone)"));
        }

        // A project published, then its saved row clicked once logged out.
        void ClickPublishedSavedRowLoggedOut()
        {
            NewProject(login: true);
            player.Click(Studio + "toolBarView/publishButton");
            Assert.True(Publish());
            CloseWithoutSaving();
            // NewProject(login: true) logged in, so this click on the same button logs out.
            player.Click(View + "loginButton/button");

            player.Click(View + "showSavedListButton/button");
            player.Click(Saved + "Cell 0/cellButton");
        }

        [Fact]
        public void ASavedProjectThatWasPublishedOpensOnlyOnceLoggedIn()
        {
            ClickPublishedSavedRowLoggedOut();
            // The project does not open; the load scene stays and shows the login popup with its
            // message.
            Assert.Equal("ProjectLoadScene", Scene);
            Assert.Equal("로그인이 필요합니다.", Text(View + "loginPopupViewPrefab(Clone)/loginText"));

            player.Click(View + "loginPopupViewPrefab(Clone)/proceedBtn");
            player.Login("alice");
            Assert.Equal("XRStudioScene", Scene);
            // After login the project opens with both names: the space name given at creation and
            // the theme name given at publish.
            Assert.Equal(("Hanok walk", "Hanok tour"), (Env.SpaceName, Env.projectTheme?.themeName));
        }
    }
}
