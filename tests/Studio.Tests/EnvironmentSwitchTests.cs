using TMPro;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The hidden environment switch on the start screen: thirty quick taps on the beta mark open the settings, Done
    /// stores them and quits, and the next start runs with them.
    /// </summary>
    public partial class ProjectLoadTests
    {
        [Fact]
        public void ThirtyTapsOpenTheSettingsAndAPickedModeHoldsAtTheNextStart()
        {
            const string Config = "ProjectSceneScope/makerConfigViewPrefab(Clone)/";
            player.Load("ProjectLoadScene");
            player.Click("BetaMark x29");
            Assert.Null(player.Find(Config));
            player.Click("BetaMark");

            // The user's pick in the mode list: it opens, and the option named Korea is clicked.
            var modes = player.Find(Config + "modeDropDown").GetComponent<TMP_Dropdown>();
            player.Click(Config + "modeDropDown");
            player.Click(Config + "modeDropDown/Dropdown List/Item " + modes.options.FindIndex(o => o.text == "Korea") + ": Korea");
            Assert.False(modes.IsExpanded);
            player.Click(Config + "doneButton");
            Assert.True(Host.RunUntil(() => Host.QuitRequested, 120));

            Host.Reset();
            player.Load("ProjectLoadScene");
            Assert.Equal(new[] { "마로니에공원", "북촌한옥마을", "시립미술관" }, PlaceTitles());
        }
    }
}
