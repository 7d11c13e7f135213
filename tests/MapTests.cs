/*
 * Opens the map scene from the main menu with a chosen build type and saved medals, then checks
 * which level buttons open, what they show and where a click leads. Map writes the build type into
 * the GameController's private config by reflection and sets medals on the profile before
 * switching scene, so the map is built from that state. Config and the scene manager are read
 * through the live GameController on every use. The mahjong and nuts tests also reach their levels
 * through Map, as a player would.
 */
using System.Reflection;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The map's jobs, driven through the MapScene play/ builds, and the rules they rest on.</summary>
    public class MapTests
    {
        private static CProfileManager Profile => GameController.Instance.GetProfileManager();
        private static CSceneManager Scenes => GameController.Instance.GetSceneManager();

        /// <summary>The loaded GameControllerConfig, as a person building another edition edits it.</summary>
        internal static GameControllerConfig Config => (GameControllerConfig)typeof(GameController).GetField("_config", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameController.Instance);

        /// <summary>The map as a player with this profile (and build) would open it.</summary>
        internal static PlayHarness Map(bool cheats = false, string scene = "MapScene", params (int level, int medal)[] medals)
        {
            var h = new PlayHarness("MainMenuScene");
            // MAP_CHEATS is the build that the rule test below shows unlocking Level_201 without a
            // medal.
            Config._buildsType = cheats ? BUILDS_TYPE.MAP_CHEATS : BUILDS_TYPE.STANDARD;
            foreach (var m in medals)
                Profile.SetLevelMedal(m.level, m.medal);
            h.Do("scene " + scene);
            return h;
        }

        /// <summary>
        /// Whether the map enabled this level's button.
        /// </summary>
        private static bool Open(PlayHarness h, string level) => h.Get<MapLevelButton>(level).IsEnabled;

        [Fact]
        public void ALevelIsLockedUntilTheLevelItDependsOnHasAMedal()
        {
            using (var h = Map())
            {
                Assert.True(Open(h, "Level_1"));            // depends on no level: open to a new player
                Assert.False(Open(h, "Level_2"));
                // The harness refuses a click on a button that is not interactable and reports it
                // with this message.
                Assert.Contains("Level_2 is not interactable", h.Do("click Level_2"));
            }
            // A medal on level 1 opens level 2 and the mahjong level 101, but not 201.
            using (var h = Map(false, "MapScene", (1, 1)))
            {
                Assert.True(Open(h, "Level_1") && Open(h, "Level_2") && Open(h, "Level_101"));
                Assert.False(Open(h, "Level_201"));
            }
        }

        /// <summary>
        /// Level_201 opens with a medal on level 2 or in a cheats build. Its sprite follows the
        /// medal alone, so a cheats build with no medal still shows the disabled sprite.
        /// </summary>
        [Theory]
        [InlineData(false, 0, false)]
        [InlineData(false, 1, true)]
        [InlineData(true, 0, true)]
        public void RuleUnlockByMedalOfUnlockLevelOrByCheats(bool cheats, int medal, bool interactable)
        {
            using var h = Map(cheats, "MapScene", (2, medal));
            Assert.Equal(interactable, h.Get<Button>("Level_201").interactable);
            Assert.Equal(medal > 0 ? "map_nuts_enabled" : "map_nuts_disabled", h.Get<Image>("Level_201").sprite.name);
        }

        [Fact]
        public void ALevelButtonShowsItsMedals()
        {
            using var h = Map(false, "MapScene", (1, 2));
            Assert.True(h.Find("Level_1/medal_1").activeSelf && h.Find("Level_1/medal_2").activeSelf);
            Assert.False(h.Find("Level_1/medal_3").activeSelf || h.Find("Level_2/medal_1").activeSelf);
            Assert.Equal("1", h.Get<Text>("Level_1/Text").text);
        }

        [Fact]
        public void MahjongAndNutsLevelsShowATooltip()
        {
            using var h = Map(false, "MapScene", (101, 1));
            var bubble = h.Get<Text>("MapSceneBubble/Text");
            // Hovering shows the bubble. Level_101 shows 1 (A) with this profile, Level_201 shows
            // its localized hint rather than the raw key, and a plain level shows no bubble.
            h.Do("hover Level_101");
            Assert.Equal("1 (A)", bubble.text);
            h.Do("unhover Level_101", "hover Level_201");
            Assert.True(bubble.gameObject.activeInHierarchy);
            Assert.Equal(GameController.Instance.GetTextReplaceController().GetTextByKey("nuts_1_hint"), bubble.text);
            Assert.DoesNotContain("nuts_1_hint", bubble.text);
            h.Do("unhover Level_201");
            Assert.False(bubble.gameObject.activeInHierarchy);
            h.Do("hover Level_1");
            Assert.False(bubble.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ALevelPlaysItsUnseenCartoonFirstThenTheLevel()
        {
            using var h = Map();
            h.Do("click Level_1");
            // A first visit goes through LoadingScene to the level's cartoon, with the following
            // cartoon kept as the after-level one.
            Assert.Equal(("LoadingScene", "Cartoon_1", "Cartoon_2"), (h.Scene, Scenes.NextScene, Scenes.AfterLevelCartoonScene));
            Assert.True(h.WaitScene("Cartoon_1"));
            h.Do("click SkipButton");
            // Skipping records the cartoon as seen in the profile, and loading moves on to the
            // level with its number set.
            Assert.Equal(1, Profile.GetProperty("Cartoon_1"));
            Assert.Equal(("LoadingScene", "Level_1", 1), (h.Scene, Scenes.NextScene, GameController.Instance.CurrentLevelNumber));
            h.Do("scene MapScene", "click Level_1");    // seen now: straight to the level
            Assert.Equal(("LoadingScene", "Level_1"), (h.Scene, Scenes.NextScene));
        }

        [Fact]
        public void TheLockedBonusChapterButtonShowsItsRequirementsForThreeSeconds()
        {
            using var h = Map(false, "MapSceneCE");
            var tooltip = h.Find("BonusChapterButton/BonusChapterRequirementsTooltip");
            Assert.False(tooltip.activeSelf);
            h.Do("click BonusChapterButton");
            Assert.True(tooltip.activeSelf);
            h.Do("wait 3.1");
            Assert.False(tooltip.activeSelf);
            Assert.False(h.Find("CE_Content").activeSelf);      // DisableIfNotCE in the standard edition
        }

        [Fact]
        public void RuleAfterACartoonTheWaitingLevelElseTheMap()
        {
            using var h = new PlayHarness("MainMenuScene");
            // GetAfterCartoonScene uses LevelAfterCartoon up. The first call returns that level
            // and the second falls back to the map. Once LastMapScene is set to MapSceneCE, the
            // fallback is that map.
            Scenes.LevelAfterCartoon = 2;
            Assert.Equal("Level_2", Scenes.GetAfterCartoonScene());
            Assert.Equal("MapScene", Scenes.GetAfterCartoonScene());
            Scenes.LastMapScene = "MapSceneCE";
            Assert.Equal("MapSceneCE", Scenes.GetAfterCartoonScene());
        }
    }
}
