using System.IO;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// Publishing with a cover image picked through the file dialog, and a published project's saved row whose login
    /// was cancelled, as the start runs them.
    /// </summary>
    public partial class ProjectListTests
    {
        // A PNG of that size in the test folder, for the user to pick.
        string Image(int width, int height)
        {
            var path = Path.Combine(Dir, width + "x" + height + ".png");
            File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
            return path;
        }

        [Fact]
        public void TheLastPickedCoverImageIsPublishedAndShownInThePublishedList()
        {
            NewProject(login: true);
            player.Click(Studio + "toolBarView/publishButton");
            player.Run("pick " + Image(8, 4));
            player.Click(Upload + "setImageButton");
            Assert.Equal("selectedImage [image 8x4]", player.Show(Upload + "selectedImage").Trim());
            player.Click(Upload + "deleteImageButton");
            Assert.False(Shown(Upload + "selectedImageGO"));
            player.Run("pick " + Image(3, 3));
            player.Click(Upload + "changeImageButton");
            // An empty pick is a cancel: the image stays.
            player.Run("pick");
            player.Click(Upload + "changeImageButton");
            Assert.Equal("selectedImage [image 3x3]", player.Show(Upload + "selectedImage").Trim());
            Assert.True(Publish());
            CloseWithoutSaving();

            player.Click(View + "showPublishedListButton/button");
            Assert.Equal("thumbnailImage [image 3x3]", player.Show(Published + "Cell 0/thumbnailImage").Trim());
        }

        [Fact]
        public void ACancelledLoginForASavedProjectDoesNotOpenItAtALaterLogin()
        {
            ClickPublishedSavedRowLoggedOut();
            player.Click(View + "loginPopupViewPrefab(Clone)/cancelBtn");
            player.Click(View + "loginButton/button");
            player.Login("alice");
            Assert.Equal("Logout", Text(View + "loginButton/buttonText"));
            Assert.Equal("ProjectLoadScene", Scene);
        }
    }
}
