/*
 * Checks what the profile keeps across a restart. Engine.Fresh(dir) starts again on the data
 * directory returned by the first Engine.Fresh, so values written before it must be read back
 * after it. The tests cover award progress, the difficulty chosen through a GameModePanel built in
 * code, the isShowHint property, and the C key of CLevelCheats, which clears medals and awards but
 * keeps common properties.
 */
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Built inside EngineHost.Build with its three toggles as children. Calling it again after
        /// a restart shows what the panel reads back from the profile.
        /// </summary>
        private static GameModePanel BuildGameModePanel()
        {
            GameModePanel panel = null;
            EngineHost.Build(() =>
            {
                panel = new GameObject("GameModePanel").AddComponent<GameModePanel>();
                panel.EasyToggle = Toggle("Easy", panel);
                panel.NormalToggle = Toggle("Normal", panel);
                panel.HardToggle = Toggle("Hard", panel);
            });
            return panel;
        }

        // Each toggle calls SelectDifficulty, as the scene wires it.
        private static Toggle Toggle(string name, GameModePanel panel)
        {
            var toggle = new GameObject(name).AddComponent<Toggle>();
            toggle.transform.SetParent(panel.transform, false);
            toggle.onValueChanged.AddPersistentListener(panel, "SelectDifficulty");
            return toggle;
        }

        [Fact]
        public void ProgressAndDifficultyAreReadBackAfterRestart()
        {
            var dir = Engine.Fresh();
            // Adds 2 to TASK_CANCELED. After the restart CANCEL_1 must be complete, CANCEL_30 must
            // hold 2, and GHOST_30 must still be at 0.
            GameController.Instance.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.TASK_CANCELED, 2);
            var panel = BuildGameModePanel();
            // Normal is the starting difficulty; switching Hard on goes through SelectDifficulty.
            Assert.True(panel.NormalToggle.isOn);
            panel.HardToggle.isOn = true;

            Engine.Fresh(dir);
            var awards = GameController.Instance.GetAwardsController().Awards;
            Assert.True(awards.Find(a => a.Type == AwardType.CANCEL_1).IsComplete);
            Assert.Equal(2, awards.Find(a => a.Type == AwardType.CANCEL_30).CurrentCollectedAmount);
            Assert.Equal(0, awards.Find(a => a.Type == AwardType.GHOST_30).CurrentCollectedAmount);
            Assert.Equal(DIFFICULTY_NAMES.HARD, GameController.Instance.GetProfileManager().CurrentProfileDifficulty);
            Assert.True(BuildGameModePanel().HardToggle.isOn);
        }

        [Fact]
        public void HintsShowUntilIsShowHintIsZero()
        {
            var dir = Engine.Fresh();
            var profile = GameController.Instance.GetProfileManager();
            // Hints stay on at the default and at 1; only a stored 0 turns them off, checked after
            // the restart.
            Assert.True(profile.IsHintsEnabled());
            profile.SetCommonProperty("isShowHint", 1);
            Assert.True(profile.IsHintsEnabled());
            profile.SetCommonProperty("isShowHint", 0);

            Engine.Fresh(dir);
            Assert.False(GameController.Instance.GetProfileManager().IsHintsEnabled());
        }

        [Fact]
        public void CheatKeyClearsProgressButNotCommonProperties()
        {
            var dir = Engine.Fresh();
            var profile = GameController.Instance.GetProfileManager();
            profile.SetLevelMedal(3, 2);
            profile.SetCommonProperty("owl_1", 1);
            GameController.Instance.GetAwardsController().ReceiveAward(AwardType.IGLOO);
            // Level 0 (a level started directly) keeps CLevelCheats on; C clears the progress.
            // Other tests' levels set the static resource slots: back to the game's start value.
            ResourceList.BaseResources = new Sprite[5];
            EngineHost.Build(() => new GameObject("Cheats").AddComponent<CLevelCheats>().cheatsResources = new Sprite[0]);
            EngineHost.Frame();
            // The key is held for one frame and released on the next, so CLevelCheats sees a
            // single press.
            Input.SetKey(KeyCode.C, true);
            EngineHost.Frame();
            Input.SetKey(KeyCode.C, false);
            EngineHost.Frame();

            Engine.Fresh(dir);
            profile = GameController.Instance.GetProfileManager();
            Assert.Equal(0, profile.GetLevelMedal(3));
            Assert.Equal(1, profile.GetCommonProperty("owl_1"));
            Assert.False(GameController.Instance.GetAwardsController().Awards.Find(a => a.Type == AwardType.IGLOO).IsComplete);
        }
    }
}
