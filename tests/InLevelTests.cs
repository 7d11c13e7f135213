/*
 * Plays Level_1 through a PlayHarness by sending it text commands such as wait, click, rclick, key
 * and scene, then asserts on scene objects found by path and on the game's singletons. Most tests
 * get their harness from the statically imported Playing; the cheats test builds one on the main
 * menu and loads the level itself. Each harness is held by a using declaration, so it is disposed
 * when the test ends. Restart hands back a second harness, which the tests use to check what
 * outlasts a fresh start of the game. Until polls a condition for at most the given time.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Play;
using static Tests.LevelTests;

namespace Tests
{
    /// <summary>In a level: threats, skills, tutorial hints, the in-game menu, award popups and cheats, on Level_1.</summary>
    public class InLevelTests
    {
        /// <summary>
        /// Read on each access rather than cached, so these reach whichever controller instances
        /// the current harness has set up.
        /// </summary>
        private static CProfileManager Profile => GameController.Instance.GetProfileManager();
        private static CSkillController Skills => CSkillController.Instance;
        private static AudioSource Music => GameController.Instance.GetComponent<AudioSource>();

        /// <summary>
        /// An object counts as shown only if it exists and is active along with all its parents; a
        /// missing path yields false before activeInHierarchy is read.
        /// </summary>
        private static bool Shown(PlayHarness h, string path) => h.Find(path) != null && h.Find(path).activeInHierarchy;

        [Fact]
        public void AWolfScaresAWorkerHomeAndTheHeroWalksThereAndDefeatsIt()
        {
            using var h = Playing();
            var worker = h.Get<CWorker>("worker(Clone)");
            h.Do("wait 13", "click mushrooms");                                       // the wolf meets it high on the road
            // Until returns false if the flag is not set within 15, which fails the assert instead
            // of hanging the test.
            Assert.True(h.Until(() => Profile.GetProperty("scared_by_enemy") == 1, 15));
            // The scare also drops the mushrooms as a work target, so the worker does not go back
            // to them on its own.
            Assert.False(h.Get<CResource>("mushrooms").IsWorkTarget);
            Assert.True(h.Until(AllHome, 10));
            // The cast to Vector2 drops depth, so only the spot on the ground is compared.
            Assert.Equal(new Vector2(-6, -3), (Vector2)worker.transform.position);   // it ran to the door
            Assert.Equal("Scared", h.Get<Text>("achievement/name").text);

            // Taken before the click so the same hero object can be checked after the wolf is
            // gone.
            var hero = CUnitController.Instance.GetHero(E_PEOPLE_TYPE.E_HERO_BIG);
            h.Do("click wolf(Clone)");
            Assert.True(h.Until(() => h.Find("wolf(Clone)") == null, 15));
            Assert.True(hero.transform.position.y > -3);                              // he went up the wolves' road
            // Still 1: the hero's fight does not count as another scare.
            Assert.Equal(1, Profile.GetProperty("scared_by_enemy"));
        }

        [Fact]
        public void SkillsOpenAtTheirCostAndEachDoesItsWorkForItsTime()
        {
            using var h = Playing();
            var worker = CUnitController.Instance.GetWorkers().First(w => !w.isInactive && w.hero_type == E_PEOPLE_TYPE.E_WORKER);
            // 10.1 is just past the speed-up's cost of 10, while the freeze, dearer at 15, stays
            // locked; each later wait lines up with the cost noted at the end of its line.
            h.Do("wait 10.1");
            Assert.True(h.Get<Button>("BUTTON_SKILL_SPEED_UP").interactable);
            Assert.False(h.Get<Button>("BUTTON_SKILL_FREEZE").interactable);
            h.Do("click BUTTON_SKILL_SPEED_UP");
            // Base speed 4 times 1.4 gives 5.6, compared to 3 decimals.
            Assert.Equal(4 * 1.4f, worker.Speed, 3);
            Assert.InRange(h.Get<Image>("skills/Bar/Slider").fillAmount, 0, 0.05f);   // its cost is taken
            Assert.Equal(1, Profile.GetProperty("boost_usage"));
            h.Do("wait 10");
            // After its 10 seconds the boost is undone and the speed is exactly 4 again.
            Assert.Equal(4, worker.Speed, 3);

            h.Do("wait 5", "click BUTTON_SKILL_FREEZE");                                // 15
            // The freeze is seen as a shift of the level clock by 5 seconds.
            Assert.Equal(-5, CLevelTiming.Instance.ExternalChangedTime);
            h.Do("wait 20", "click BUTTON_SKILL_PLUS_RES");                             // 20
            Assert.Equal(new[] { "13", "43", "13", "3", "3" }, Counts(h));
            h.Do("wait 25", "click BUTTON_SKILL_MORE_RES");                             // 25
            // Ten of the first base resource, fed through the level's income bonus: 10 comes out
            // as 11 while the skill lasts and as 10 after its 10 seconds.
            var food = LevelScenes.Res((ResourceList.BaseResources[0], 10));
            Assert.Equal(11, CLevelController.Instance.UseAllIncomeResourcesBonus(food)[ResourceList.BaseResources[0]]);
            h.Do("wait 10.1");
            Assert.Equal(10, CLevelController.Instance.UseAllIncomeResourcesBonus(food)[ResourceList.BaseResources[0]]);
            h.Do("wait 20", "click BUTTON_SKILL_ADD_WORKER");                           // 30
            // The extra worker's slot under the house is on while the skill lasts and off 15.1
            // seconds later.
            Assert.True(h.Find("house/workers/3").activeSelf);
            h.Do("wait 15.1");
            Assert.False(h.Find("house/workers/3").activeSelf);

            // The farm is worked first so its stock is running before its cycle time is read.
            Work(h, "farm");
            var stock = h.Get<CBuildingResource>("farm/farm_res");
            // A local function rather than a stored value, so each call reads the private
            // GenerateTime field afresh through reflection.
            float Cycle() => (float)typeof(CBuildingResource).GetField("GenerateTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(stock);
            h.Do("wait 35", "click BUTTON_SKILL_FAST_RES_GENERATE");                    // 35
            Assert.Equal(1, Cycle());                                                   // 3 s a cycle becomes 1 s
            h.Do("wait 10.1");
            Assert.Equal(3, Cycle());
            // Six skills were clicked in this test, and each use adds one to boost_usage.
            Assert.Equal(6, Profile.GetProperty("boost_usage"));
        }

        [Fact]
        public void OnEasyTheFreezeSkillIsDropped()
        {
            // The difficulty passed to Playing decides which skill buttons exist at all: on easy
            // the freeze button is not found, while the speed-up stays.
            using var h = Playing(DIFFICULTY_NAMES.EASY);
            Assert.Null(h.Find("BUTTON_SKILL_FREEZE"));
            Assert.NotNull(h.Find("BUTTON_SKILL_SPEED_UP"));
        }

        [Fact]
        public void RuleTheChargeStaysWithinTheBarAndASkillCostsItsPrice()
        {
            using var h = Playing();
            var bar = h.Get<Image>("skills/Bar/Slider");
            // A huge charge fills the bar to 1 and no further, and the huge drain below empties it
            // to 0, not below.
            Skills.ChangeTime(1000);
            Assert.Equal(1, bar.fillAmount);                                          // 45 at most: the dearest (35) + 10
            h.Do("click BUTTON_SKILL_ADD_WORKER");                                      // costs 30
            // From a full 45, the worker's 30 leaves 15, so the fill is 15/45, about 0.33.
            Assert.Equal(15f / 45, bar.fillAmount, 2);
            Skills.ChangeTime(-1000);
            Assert.Equal(0, bar.fillAmount);
            h.Do("wait 0.1");
            // With no charge left, the cheapest skill can't be bought.
            Assert.False(h.Get<Button>("BUTTON_SKILL_SPEED_UP").interactable);
        }

        [Fact]
        public void HintsShowOneAtATimeOnceTheirTriggersFireAndPointAtTheirObjects()
        {
            using var h = Playing();
            // Hint 1 is up at the start, and its arrow sits on the tree's position.
            Assert.True(Shown(h, "tutorial_hint_1"));
            var arrow = h.Find("TutorialCanvas/tutorial_arrow(Clone)");
            Assert.Equal(h.Find("tree").transform.position, arrow.transform.position);
            Work(h, "tree");
            Assert.False(Shown(h, "tutorial_hint_1"));
            Assert.False(arrow.activeSelf);
            // Hint 2 comes only after the tree work closes hint 1 and its timeout runs; hint 3 is
            // still hidden then.
            Assert.True(h.Until(() => Shown(h, "tutorial_hint_2"), 3));                // after its 3 s timeout
            Assert.False(Shown(h, "tutorial_hint_3"));
            Work(h, "farm");
            Assert.False(Shown(h, "tutorial_hint_2"));
            h.Do("wait 2");
            // Two seconds after the farm is worked hint 3 has still not come, because the stones
            // are not yet worked.
            Assert.False(Shown(h, "tutorial_hint_3"));                                 // the stones still block it
            Work(h, "stones");
            Assert.True(h.Until(() => Shown(h, "tutorial_hint_3"), 2));
            // The arrow under hint 3 stands on the berry bush.
            Assert.Equal(h.Find("berry_bush").transform.position, h.Find("TutorialCanvas/tutorial_arrow(Clone)[3]").transform.position);
        }

        [Fact]
        public void RuleAHintWhoseHideTriggersFiredFirstIsSkippedWhenItsTurnComes()
        {
            using var h = Playing();
            // The farm is worked before hint 1 is closed; once hint 1 goes, hint 2 never shows and
            // the sequence moves on to hint 3.
            Work(h, "farm");                                                            // hint 2's hide trigger, before hint 1 is done
            Work(h, "tree");
            h.Do("wait 1");
            Assert.False(Shown(h, "tutorial_hint_2"));
            Work(h, "stones");
            Assert.True(h.Until(() => Shown(h, "tutorial_hint_3"), 2));
        }

        [Fact]
        public void HintsTurnedOffStayOffInTheNextLevelAndAfterARestart()
        {
            using var h = Playing();
            // Turning hints off in hint 1 hides it and keeps later hints hidden, even when their
            // triggers fire.
            h.Do("click tutorial_hint_1/hints_off");
            Assert.False(Shown(h, "tutorial_hint_1"));
            Work(h, "stones");
            h.Do("wait 5");
            Assert.False(Shown(h, "tutorial_hint_3"));
            // The setting holds into a new load of the level and, through Restart, into a fresh
            // start from the main menu; the help scroll stays hidden too.
            h.Do("scene Level_1");
            Assert.False(Shown(h, "help_scroll"));
            using var again = h.Restart("MainMenuScene");
            again.Do("scene Level_1");
            Assert.False(Shown(again, "tutorial_hint_1"));
            Assert.False(Shown(again, "help_scroll"));
        }

        [Fact]
        public void EscapeOpensTheMenuPausedItsPagesCloseOnEscapeAndItShowsTheWalkthrough()
        {
            using var h = Playing();
            Assert.True(Music.isPlaying);
            // Escape opens the menu with time stopped at scale 0 and the music paused.
            h.Do("key Escape");
            Assert.True(Shown(h, "in_game_menu"));
            Assert.Equal(0, Time.timeScale);
            Assert.False(Music.isPlaying);
            h.Do("click in_game_menu/buttons/map");
            Assert.Equal("Go back to the map?", h.Get<Text>("in_game_menu/simple_panel/title").text);
            // While the confirm panel is open the other menu buttons can't be pressed.
            Assert.False(h.Get<Button>("in_game_menu/buttons/restart").interactable);
            // Escape closes only the open page; the menu itself stays.
            h.Do("key Escape");
            Assert.False(Shown(h, "in_game_menu/simple_panel"));
            Assert.True(Shown(h, "in_game_menu"));
            h.Do("click in_game_menu/buttons/walkthrough");
            // The guide shows the text and screenshot of Level 1's walkthrough asset.
            Assert.Equal(Resources.Load<WalkthroughItem>("Walkthroughs/Level1").GetWalkthroughText(), h.Get<Text>("walkthrough/guide/text").text);
            Assert.Equal("walkthrough_1", h.Get<Image>("walkthrough/guide/screenshot").sprite.name);
            h.Do("key Escape", "click in_game_menu/buttons/resume");
            Assert.False(Shown(h, "in_game_menu"));
            // Resume brings time back to scale 1 and the music back on.
            Assert.Equal(1, Time.timeScale);
            Assert.True(Music.isPlaying);
        }

        [Theory]
        [InlineData("map", "MapScene")]
        [InlineData("main_menu", "MainMenuScene")]
        [InlineData("restart", "Level_1")]
        public void TheMenuButtonsGoThroughTheConfirmPanel(string button, string scene)
        {
            using var h = Playing();
            // Each menu button goes through the confirm panel's yes button before anything loads.
            h.Do("key Escape", "click in_game_menu/buttons/" + button, "click in_game_menu/simple_panel/yes_button");
            Assert.Equal("LoadingScene", h.Scene);
            // The loading scene waits for Space before it moves on to the chosen scene.
            h.Do("wait 1", "key Space");
            Assert.True(h.WaitScene(scene));
        }

        [Fact]
        public void AwardsSlideInOneAfterAnotherAndStayInTheProfile()
        {
            using var h = Playing();
            // Four task markers earn nothing yet; the fifth earns the wreath award, and a right
            // click cancels a task for the cancel award.
            h.Do("click tree", "click farm", "click quarry", "click stones");
            Assert.Equal(0, Profile.GetProperty("ach_wreath"));
            h.Do("click mushrooms");                                                    // a fifth task marker
            Assert.Equal(1, Profile.GetProperty("ach_wreath"));
            h.Do("rclick mushrooms");
            Assert.Equal(1, Profile.GetProperty("ach_cancel"));
            var panel = h.Get<RectTransform>("achievement");
            h.Do("wait 1");
            Assert.Equal("ach_wreath", h.Get<Image>("achievement/image").sprite.name);
            // One second in, the first award's panel sits at its own height plus 16, five seconds
            // later at 0, and after one more second the second award is shown in it.
            Assert.Equal(panel.rect.height + 16, panel.anchoredPosition.y, 1);
            h.Do("wait 5");
            Assert.Equal(0, panel.anchoredPosition.y);
            h.Do("wait 1");
            Assert.Equal("ach_cancel", h.Get<Image>("achievement/image").sprite.name);
            using var again = h.Restart("MainMenuScene");
            // After a fresh start the cancel award is still complete, so it was stored with the
            // saved data.
            Assert.True(GameController.Instance.GetAwardsController().Awards.Single(a => a.Type == AwardType.CANCEL_1).IsComplete);
        }

        [Theory]
        [InlineData(BUILDS_TYPE.STANDARD, 1, false)]
        [InlineData(BUILDS_TYPE.GAMEPLAY_CHEATS, 1, true)]
        [InlineData(BUILDS_TYPE.STANDARD, 0, true)]
        public void RuleCheatsWorkWithTheGameplayCheatsBuildOrOnLevel0(BUILDS_TYPE build, int level, bool active)
        {
            using var h = new PlayHarness("MainMenuScene");
            // Sets the build type straight on the config that MapTests exposes, before the level
            // loads.
            MapTests.Config._buildsType = build;
            GameController.Instance.CurrentLevelNumber = level;
            // A medal is given to level 1 first so that any reset of it can be seen.
            Profile.SetLevelMedal(1, 2);
            h.Do("scene Level_1", "click start_panel/close");
            ReadDialog(h);
            var ended = 0;
            // Counts the level's ends, to see whether the end cheat fired.
            CLevelConfig.Instance.EndLevelEvent.AddListener(() => ended++);
            h.Do("key Alpha1", "key Alpha3", "key KeypadPlus");
            // With cheats on, the digit keys raise the first and third counts from 10 to 60 and
            // leave the second at 40, and KeypadPlus doubles the time scale; with cheats off none
            // of this happens, while KeypadMinus still leaves the scale at 1.
            Assert.Equal(active ? new[] { "60", "40", "60" } : new[] { "10", "40", "10" }, Counts(h).Take(3));
            Assert.Equal(active ? 2 : 1, Time.timeScale);
            h.Do("key KeypadMinus");
            Assert.Equal(1, Time.timeScale);
            h.Do("key C", "key KeypadEnter");
            // With cheats on, the C and KeypadEnter keys clear level 1's medal to 0 and end the
            // level once; otherwise the medal stays 2 and the level runs on.
            Assert.Equal(active ? 0 : 2, Profile.GetLevelMedal(1));
            Assert.Equal(active ? 1 : 0, ended);
        }
    }
}
