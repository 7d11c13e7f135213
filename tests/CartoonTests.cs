/*
 * Plays the cartoon scenes through PlayHarness and checks what they do. Captions are looked up
 * from the strings file and move on after a click or after 8 s each. Reaching the end or pressing
 * Skip marks the cartoon as seen in the profile and moves on to a level or the map. A seen cartoon
 * shows a button in AllCartoon and MapScene that replays it.
 */
using game;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The cartoons' jobs, driven through the cartoon scenes and AllCartoon play/ builds.</summary>
    public class CartoonTests
    {
        /// <summary>
        /// These read GameController.Instance on each use, so they follow the game that each
        /// harness builds.
        /// </summary>
        private static CProfileManager Profile => GameController.Instance.GetProfileManager();
        private static CSceneManager Scenes => GameController.Instance.GetSceneManager();
        private static string Caption(string key) => GameController.Instance.GetTextReplaceController().GetTextByKey(key);

        [Fact]
        public void CaptionsComeFromTheStringsFileAndAdvanceOnAClickOrAfterTheirTime()
        {
            using var h = new PlayHarness("Cartoon_1");
            var text = h.Get<Text>("CartoonCanvas/Text");
            Assert.Equal(Caption("cartoon_1_1"), text.text);
            // Differing from the key shows the caption was looked up rather than shown raw.
            Assert.NotEqual("cartoon_1_1", text.text);
            h.Do("click frame_1");
            Assert.Equal(Caption("cartoon_1_2"), text.text);
            Assert.True(h.Find("frame_2").activeSelf);
            // 7.9 s is just short of the caption's time, so the caption must not change yet.
            h.Do("wait 7.9");
            Assert.Equal(Caption("cartoon_1_2"), text.text);
            h.Do("wait 0.2");                                   // 8 s a caption: the chained part follows
            Assert.Equal(Caption("cartoon_1_3"), text.text);
            Assert.True(h.Find("Part_2").activeSelf);
            Assert.False(h.Find("Part_1").activeSelf);
        }

        [Fact]
        public void TheEndMarksTheCartoonSeenAndGoesOnToTheLevel()
        {
            using var h = new PlayHarness("MainMenuScene");
            // Set before the cartoon starts, so its end leads through LoadingScene to Level_1.
            Scenes.LevelAfterCartoon = 1;
            // The wait is long enough for the whole cartoon to run out.
            h.Do("scene Cartoon_1", "wait 24.1");
            Assert.Equal(1, Profile.GetProperty("Cartoon_1"));
            Assert.Equal(("LoadingScene", "Level_1"), (h.Scene, Scenes.NextScene));
        }

        [Fact]
        public void SkipMarksTheCartoonSeenAndGoesOnToTheMap()
        {
            using var h = new PlayHarness("Cartoon_2");
            h.Do("click SkipButton");
            Assert.Equal(1, Profile.GetProperty("Cartoon_2"));
            // Only the cartoon that was skipped is marked; Cartoon_1 stays at 0.
            Assert.Equal(0, Profile.GetProperty("Cartoon_1"));
            Assert.True(h.WaitScene("MapScene"), h.Scene + " " + Scenes.NextScene);
        }

        [Theory]
        [InlineData("AllCartoon")]
        [InlineData("MapScene")]
        public void ASeenCartoonCanBeWatchedAgain(string scene)
        {
            using var h = new PlayHarness("MainMenuScene");
            h.Do("scene " + scene);
            Assert.False(h.Find("Cartoon_1").activeSelf);       // not seen yet
            Profile.SetProperty("Cartoon_1", 1);
            // The scene is loaded again so its button reads the property just set.
            h.Do("scene " + scene);
            Assert.True(h.Find("Cartoon_1").activeSelf);
            h.Do("hover Cartoon_1");
            Assert.Equal(Caption("map_cartoon"), h.Get<Text>("MapSceneBubble/Text").text);
            h.Do("click Cartoon_1");
            Assert.Equal("Cartoon_1", h.Scene);
            Assert.Equal(Caption("cartoon_1_1"), h.Get<Text>("CartoonCanvas/Text").text);
        }
    }
}
