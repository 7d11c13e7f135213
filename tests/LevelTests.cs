/*
 * Drives Level_1 end to end through PlayHarness, clicking, hovering and waiting as a player would,
 * and checks the counts, texts, sprites and object state that result. Level1 opens a level from
 * the main menu through the loading screen on a chosen difficulty, and Playing then closes the
 * start panel and reads the dialog, so that the game runs. Work and Choose click and then wait up
 * to 15 seconds until AllHome holds, meaning every active worker is free at home, so each job ends
 * before the next begins. Each test opens its own harness in a using, so the starting state comes
 * from the scene.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>A level's jobs, driven through the Level_1 scene play/ builds.</summary>
    public class LevelTests
    {
        /// <summary>
        /// Both are read anew on each use, after whatever scene a test has moved to.
        /// </summary>
        private static CProfileManager Profile => GameController.Instance.GetProfileManager();
        private static CUnitController Unit => CUnitController.Instance;

        /// <summary>A level (Level 1 unless said) opened as the map opens it, through the loading screen, on a difficulty.</summary>
        internal static PlayHarness Level1(DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL, string scene = "Level_1")
        {
            // Starts at the main menu so the level is reached the way the map reaches it.
            var h = new PlayHarness("MainMenuScene");
            // Set before the move so the level opens on this difficulty.
            Profile.CurrentProfileDifficulty = difficulty;
            GameController.Instance.GetSceneManager().MoveToScene(scene, false);
            // One second on the loading screen, then Space to go on.
            h.Do("wait 1", "key Space");
            Assert.True(h.WaitScene(scene));
            // A tenth of a second of play before the harness is handed back.
            h.Do("wait 0.1");
            return h;
        }

        /// <summary>A level with its start panel closed and its dialog read: the game running.</summary>
        internal static PlayHarness Playing(DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL, string scene = "Level_1")
        {
            // After the start panel and the dialog the time scale is 1, as the first test shows.
            var h = Level1(difficulty, scene);
            h.Do("click start_panel/close");
            ReadDialog(h);
            return h;
        }

        internal static void ReadDialog(PlayHarness h)
        {
            // Clicks next for as long as the dialog is shown, so a dialog of many parts takes as
            // many clicks.
            while (h.Find("LevelCanvas/dialog").activeSelf)
                h.Do("click dialog/next");
        }

        /// <summary>
        /// Reads the count as the strip shows it to the player, so values are strings.
        /// </summary>
        internal static string Count(PlayHarness h, string resource) => h.Get<Text>("resources/" + resource + "_res_count").text;

        /// <summary>
        /// The strip's order is food, wood, stone, gold, mana; Take(3) gives food, wood and stone.
        /// </summary>
        internal static string[] Counts(PlayHarness h) => new[] { "food", "wood", "stone", "gold", "mana" }.Select(r => Count(h, r)).ToArray();

        /// <summary>
        /// True when every worker is inactive, or free and standing at home; with || binding looser
        /// than &amp;&amp;, an inactive worker passes wherever it is, and a worker with no
        /// LastRoadPoint counts as at home.
        /// </summary>
        internal static bool AllHome() => Unit.GetWorkers().TrueForAll(w => w.isInactive || w.IsFreeState() && (w.LastRoadPoint ?? w.HomePoint) == w.HomePoint);

        /// <summary>Clicks an object, then runs until every worker is back home and free.</summary>
        internal static void Work(PlayHarness h, string path)
        {
            h.Do("click " + path);
            // The message names the object clicked if the workers are not all home within 15
            // seconds.
            Assert.True(h.Until(AllHome, 15), "workers did not come home from " + path);
        }

        /// <summary>Picks the menu's n-th choice of a choice object and runs until the workers are home.</summary>
        internal static void Choose(PlayHarness h, string obj, int n)
        {
            // Clicks the object to open its choice menu, then the n-th choice button in it.
            h.Do("click " + obj, "click " + obj + "/choice_menu(Clone)/buttons/choice_button(Clone)[" + n + "]");
            Assert.True(h.Until(AllHome, 15));
        }

        /// <summary>The red of an object's hit material tint (its highlight).</summary>
        internal static float Tint(PlayHarness h, string path) =>
            h.Get<SpriteRenderer>(path + "/image").material.GetColor(Shader.PropertyToID("_TintColor")).r;

        [Fact]
        public void StartPanelThenTheDialogPausedLineByLineThenTheGameRuns()
        {
            using var h = Level1();
            // The level opens paused while the start panel is up.
            Assert.Equal(0, Time.timeScale);
            Assert.Equal("Level 1", h.Get<Text>("start_panel/title").text);
            Assert.Equal("Goals:\nRebuild the farm and the bridge\nGather food\nLight the signal fire", h.Get<Text>("start_panel/goals").text);
            // Starting resources are 10 food, 40 wood, 10 stone and no gold or mana.
            Assert.Equal(new[] { "10", "40", "10", "0", "0" }, Counts(h));

            h.Do("click start_panel/close");
            Assert.False(h.Find("start_panel").activeSelf);
            // Closing the panel starts the dialog, still paused, with its first line on the left
            // and the right panel hidden.
            Assert.Equal(Engine.Text("level_1_dialog_1"), h.Get<Text>("dialog/left_panel/Text").text);
            Assert.False(h.Find("dialog/right_panel").activeSelf);
            Assert.Equal(0, Time.timeScale);

            // A line over 150 characters shows in parts, on the other side.
            var line = Engine.Text("level_1_dialog_2");
            var shown = "";
            // Three clicks read three parts of the second line; joined, they must equal the line
            // exactly, so no character is lost or added at the breaks.
            for (var part = 0; part < 3; part++)
            {
                h.Do("click dialog/next");
                var text = h.Get<Text>("dialog/right_panel/Text").text;
                Assert.True(text.Length <= 150);
                shown += text;
            }
            Assert.Equal(line, shown);
            // While the right side speaks, the left panel is hidden.
            Assert.False(h.Find("dialog/left_panel").activeSelf);

            // The "-" line only switches sides: the next line is on the right again.
            h.Do("click dialog/next");
            Assert.Equal(Engine.Text("level_1_dialog_4"), h.Get<Text>("dialog/right_panel/Text").text);
            // The last click closes the dialog and the game runs at normal speed.
            h.Do("click dialog/next");
            Assert.False(h.Find("dialog").activeSelf);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void AWorkerWalksTheRoadWorksAndBringsTheIncomeHome()
        {
            using var h = Playing();
            // The farm's click pays 20 of the 40 wood and marks the farm with a check.
            h.Do("click farm", "click tree");
            Assert.Equal("20", Count(h, "wood"));                              // the farm is paid
            Assert.True(h.Find("farm/check_mark(Clone)").activeSelf);
            Assert.Equal("worker_icon_busy", h.Get<SpriteRenderer>("house/workers/1").sprite.name);
            var worker = Unit.GetWorkers().First(w => !w.isInactive && !w.IsFreeState());
            var start = worker.transform.position;
            // Half a second later the busy worker has moved east.
            h.Do("wait 0.5");
            Assert.True(worker.transform.position.x > start.x);                  // walking east along the road

            // The tree gives 15 wood: 20 + 15 = 35.
            Assert.True(h.Until(() => Count(h, "wood") == "35"));
            // An income text showing +15 must turn up in the harness's income dump within half a
            // second.
            Assert.True(h.Until(() => h.Do("show income").Contains("income_text(Clone) text=\"+15\""), 0.5f));
            Assert.True(h.Until(AllHome));
            // With all home, the farm's check mark is hidden and the house's second worker icon
            // shows free.
            Assert.False(h.Find("farm/check_mark(Clone)").activeSelf);
            Assert.Equal("worker_icon_free", h.Get<SpriteRenderer>("house/workers/2").sprite.name);
        }

        [Fact]
        public void TheBubbleShowsTitlePriceIncomeAndWorkersAndAPriceOutOfReachInRed()
        {
            using var h = Playing();
            h.Do("hover bridge");
            Assert.Equal("Broken bridge", h.Get<Text>("bubble/title").text);
            Assert.Equal(-25, h.Find("bubble").transform.position.z);          // in front of the camera
            Assert.Equal("30", h.Get<Text>("bubble/need/count_1").text);
            // White while the 40 wood owned covers the 30.
            Assert.Equal(Color.white, h.Get<Text>("bubble/need/count_1").color);
            Assert.True(h.Find("bubble/workers/worker_2").activeSelf);
            Assert.Equal("portrait_hero_big", h.Get<Image>("bubble/workers/worker_2").sprite.name);

            // The farm's click pays 20 of the 40 wood, putting the bridge's 30 out of reach.
            h.Do("unhover bridge", "click farm", "hover bridge");
            Assert.Equal(Color.red, h.Get<Text>("bubble/need/count_1").color);  // 20 wood left
            h.Do("unhover bridge");
            // Unhovered, the bubble is moved back to z -100.
            Assert.Equal(-100, h.Find("bubble").transform.position.z);

            h.Do("hover quarry");
            // The quarry has no price, so its need row is hidden; its income shows 10 and 5.
            Assert.False(h.Find("bubble/need").activeSelf);
            Assert.Equal(new[] { "10", "5" }, new[] { "count_1", "count_2" }.Select(c => h.Get<Text>("bubble/income/" + c).text));

            // A timer entry before the workers shows no portrait of its own.
            CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo("quarry", Vector2.zero, _hero: new[] { E_PEOPLE_TYPE.E_TIME, E_PEOPLE_TYPE.E_WORKER }.ToList()));
            Assert.Equal("portrait_worker", h.Get<Image>("bubble/workers/worker_1").sprite.name);
            Assert.False(h.Find("bubble/workers/worker_2").activeSelf);
        }

        [Fact]
        public void WithoutEnoughTheBubbleShowsWhatIsLackingAndTheObjectsThatMakeItAlarm()
        {
            using var h = Playing();
            // The fishing spot's red tint before anything alarms, used as the normal value.
            var fishing = Tint(h, "fishing_spot");
            h.Do("click altar", "click altar/choice_menu(Clone)/buttons/choice_button(Clone)[1]");   // pray: 20 food, 10 owned
            // Nothing is paid: food stays 10.
            Assert.Equal("10", Count(h, "food"));
            Assert.True(h.Find("bubble/lack").activeSelf);
            // The lack row shows 20 - 10 = 10 food short, with the food icon.
            Assert.Equal("10", h.Get<Text>("bubble/lack/count_1").text);
            Assert.Equal("food_res", h.Get<Image>("bubble/lack/res_1").sprite.name);
            h.Do("wait 0.3");
            // The quarry, which makes no food, keeps the normal tint.
            Assert.True(Tint(h, "fishing_spot") > fishing);                     // the fishing spot makes food
            Assert.Equal(Tint(h, "quarry"), fishing);
            Assert.True(Tint(h, "altar") > fishing);                            // and the altar flashes red
        }

        [Fact]
        public void ARoadThroughADangerousObjectIsRefusedShowingTheStepsAndTheDanger()
        {
            using var h = Playing();
            // The stones' tint before the refused click.
            var normal = Tint(h, "stones");
            h.Do("click berry_bush");                                               // behind the stones
            // No worker leaves and the bush gets no check mark.
            Assert.True(AllHome());
            Assert.Null(h.Find("berry_bush/check_mark(Clone)"));
            // The refused road is drawn as footprint steps under Waypoints, one of them at (-3,
            // -3, 0).
            Assert.Contains("Waypoints/step(Clone)/footprint (-3, -3, 0)", h.Do("show Waypoints"));
            // An arrow appears over the danger, at (-3, 0.7, 0).
            Assert.Equal(new Vector3(-3, 0.7f, 0), h.Find("danger_arrow(Clone)").transform.position);
            h.Do("wait 0.3");
            Assert.True(Tint(h, "stones") > normal);
            // About 1.8 seconds after the click the arrow is hidden again.
            h.Do("wait 1.5");
            Assert.False(h.Find("danger_arrow(Clone)").activeSelf);
        }

        [Fact]
        public void ARightClickCancelsTheTaskAndRefundsIt()
        {
            using var h = Playing();
            h.Do("click farm");
            // The farm costs 20 of the 40 wood.
            Assert.Equal("20", Count(h, "wood"));
            // The right-click comes 0.2 seconds in, while the worker is on the way.
            h.Do("wait 0.2", "rclick farm");
            // The whole 20 comes back.
            Assert.Equal("40", Count(h, "wood"));
            Assert.False(h.Find("farm/check_mark(Clone)").activeSelf);
            Assert.True(h.Until(AllHome));
            // The farm is still at stage 0: the cancelled work never took effect.
            Assert.Equal(0, h.Get<CBuilding>("farm").Stages.IndexOf(h.Get<CBuilding>("farm").CurrentStage));
        }

        [Fact]
        public void ATaskNeedingSeveralWorkerTypesWaitsUntilAllAreFree()
        {
            using var h = Playing();
            h.Do("click quarry", "click tree", "click bridge");                      // both workers busy; the hero is free
            var hero = Unit.GetHero(E_PEOPLE_TYPE.E_HERO_BIG);
            // The hero's place at home.
            var home = hero.transform.position;
            // The bridge's bubble lists a worker beside the hero, so with both workers busy the
            // hero stays put for the first second.
            h.Do("wait 1");
            Assert.Equal(home, hero.transform.position);
            // Once a worker frees up the hero sets off, and at that point not every worker is
            // free.
            Assert.True(h.Until(() => hero.transform.position != home));
            Assert.True(hero.IsVisible);
            Assert.False(Unit.GetWorkers().Where(w => w.hero_type == E_PEOPLE_TYPE.E_WORKER).All(w => w.IsFreeState()));
        }

        [Fact]
        public void AResourceIsUsedUpAndDisappears()
        {
            using var h = Playing();
            // The first take leaves the tree standing; the second uses it up and hides it.
            Work(h, "tree");
            Assert.True(h.Find("tree").activeSelf);
            Work(h, "tree");
            Assert.False(h.Find("tree").activeSelf);
            // 40 + 15 + 15 = 70 wood.
            Assert.Equal("70", Count(h, "wood"));
        }

        [Fact]
        public void TheFarmIsBuiltAndUpgradedAndItsStockFillsForWorkersToCollect()
        {
            using var h = Playing();
            // Building the farm pays 20 wood, leaving 20 wood and 10 stone.
            Work(h, "farm");
            Assert.True(h.Find("farm/upgrade_marker(Clone)/can_upgrade").activeSelf);       // 20 wood and 10 stone: enough
            var stock = h.Get<CBuildingResource>("farm/farm_res");
            Assert.Equal(2, stock.GenerateResorceCount);                                  // two every three seconds
            // The stock stops at 10; at 2 every 3 seconds that takes 15 seconds, inside the 20
            // allowed.
            Assert.True(h.Until(() => h.Get<Text>("farm/farm_res/count").text == "10", 20)); // ten at most
            // Three seconds more leave it at 10, and the zzz sign shows the farm has stopped.
            h.Do("wait 3");
            Assert.Equal("10", h.Get<Text>("farm/farm_res/count").text);
            Assert.True(h.Find("farm/zzz").activeSelf);
            // Collecting from the stock takes food from 10 to 15 and clears the zzz sign.
            Work(h, "farm/farm_res");
            Assert.Equal("15", Count(h, "food"));                                        // five a take
            Assert.False(h.Find("farm/zzz").activeSelf);

            // The upgrade doubles the stock's output from 2 to 4 a cycle and leaves the farm with
            // no more work.
            Work(h, "farm");                                                             // the upgrade
            Assert.False(h.Find("farm/upgrade_marker(Clone)").activeSelf);
            Assert.True(h.Get<CBuilding>("farm").InteractionDisabled);
            Assert.Equal(4, stock.GenerateResorceCount);
        }

        [Fact]
        public void TheRepairOpensTheRoadToTheAltarWhoseMenuPicksAStageAndLocksAOneTimeChoice()
        {
            using var h = Playing();
            // Two quarry takes earn 5 gold each, the 10 gold the altar's offer costs.
            Work(h, "quarry");
            Work(h, "quarry");
            // With the bridge still broken the altar can't be reached: the offer is refused and
            // its button stays active.
            h.Do("click altar", "click altar/choice_menu(Clone)/buttons/choice_button(Clone)[2]");
            Assert.Equal("10", Count(h, "gold"));                                       // unreachable: nothing paid
            Assert.True(h.Get<Button>("altar/choice_menu(Clone)/buttons/choice_button(Clone)[2]").interactable);

            // Repairing the bridge sets its danger weight to 0, opening the road.
            Work(h, "bridge");
            Assert.True(h.Get<CRepairable>("bridge").InteractionDisabled);
            Assert.Equal(0, h.Get<CRepairable>("bridge").DangerWeight);
            Choose(h, "altar", 2);                                                       // offer: 10 gold for the amulet
            Assert.Equal("0", Count(h, "gold"));
            // The offer can be made only once: its button is now off.
            Assert.False(h.Get<Button>("altar/choice_menu(Clone)/buttons/choice_button(Clone)[2]").interactable);
            Assert.Equal("amulet", h.Get<Image>("inventory_panel/slot_1/icon").sprite.name);
            Assert.Equal("1", h.Get<Text>("inventory_panel/slot_1/count").text);
            Assert.True(h.Find("inventory_panel/slot_1").activeSelf);
            Assert.False(h.Get<CChoiceObject>("altar").InteractionDisabled);            // the other choice is still open
            // The inventory hidden and shown again must keep slot 1's item and count.
            h.Find("inventory").SetActive(false);
            h.Find("inventory").SetActive(true);                                        // the strip hidden and shown keeps it
            Assert.Equal("1", h.Get<Text>("inventory_panel/slot_1/count").text);
            Assert.True(h.Find("inventory_panel/slot_1").activeSelf);
        }

        [Fact]
        public void TheObstacleGoesAndTheRestorablesComeBackAfterTheirCooldowns()
        {
            using var h = Playing();
            // Clearing the stones opens the way to the berry bush.
            Work(h, "stones");
            Assert.False(h.Find("stones").activeSelf);
            Work(h, "berry_bush");
            // The berries give 10 food: 10 + 10 = 20.
            Assert.Equal("20", Count(h, "food"));
            var berries = h.Get<CRestorable>("berry_bush");
            Assert.True(berries.InteractionDisabled);
            // Used, the bush waits on its cooldown, shown by its time bar.
            Assert.True(h.Find("berry_bush/time_bar").activeSelf);
            Choose(h, "fishing_spot", 1);
            // Fishing gives 15: 20 + 15 = 35; while it cools down the spot has no current stage.
            Assert.Equal("35", Count(h, "food"));
            Assert.Null(h.Get<CChoiceRestorable>("fishing_spot").CurrentStage);
            // Five seconds bring both back to their first stages.
            h.Do("wait 5");
            Assert.False(berries.InteractionDisabled);
            Assert.Equal("pick", berries.CurrentStage.StageName);
            Assert.Equal("fish", h.Get<CChoiceRestorable>("fishing_spot").CurrentStage.StageName);
            Work(h, "berry_bush");
            // 10 more food: 35 + 10 = 45.
            Assert.Equal("45", Count(h, "food"));
        }

        [Fact]
        public void TheRepeatableRepeatsItsStagesTheSetNumberOfTimes()
        {
            using var h = Playing();
            // Four quarry runs, after which the quarry takes no more work.
            for (var i = 0; i < 4; i++)
                Work(h, "quarry");
            Assert.Equal("40", Count(h, "stone"));
            Assert.Equal("15", Count(h, "gold"));
            Assert.True(h.Get<CRepeatable>("quarry").InteractionDisabled);
        }

        [Fact]
        public void TheTriggerObjectCallsItsEventWhenItsWorkerArrivesAndLetsHimGo()
        {
            using var h = Playing();
            h.Do("click signal_fire");                                                   // a second click sends no second worker
            Work(h, "signal_fire");
            // Lighting the fire completes objective index 2, the signal fire goal.
            Assert.True(CObjectivesController.Instance.GetObjectiveByIndex(2).IsCompleted);
            Assert.True(h.Get<CTriggerInteractable>("signal_fire").InteractionDisabled);
            h.Do("hover signal_fire");
            // Once lit, the bubble's title is the burning text.
            Assert.Equal("The signal fire is burning.", h.Get<Text>("bubble/title").text);
        }

        [Fact]
        public void TheHelpScrollShowsItsPanelAndPausesTheGame()
        {
            using var h = Playing();
            // The scroll pauses the game as the dialog does.
            h.Do("click help_scroll");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(Engine.Text("help_scroll_1"), h.Get<Text>("scroll_panel/scroll/Text").text);
            Assert.Equal("help_scroll_1", h.Get<Image>("scroll_panel/scroll/Image").sprite.name);
            // Closing it hides the panel and runs the game again.
            h.Do("click scroll_panel/scroll/close");
            Assert.False(h.Find("scroll_panel").activeSelf);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void TheOwlIsCollectedIntoTheProfileInCollectorModeOnly()
        {
            // With the build type left as it is, the owl is hidden.
            using (var h = Playing())
                Assert.False(h.Find("owl").activeSelf);
            using var ce = new PlayHarness("MainMenuScene");
            // Set to the collector's edition before the level loads, the owl is shown.
            MapTests.Config._buildsType = BUILDS_TYPE.COLLECTORS_EDITION;
            ce.Do("scene Level_1", "click start_panel/close");
            ReadDialog(ce);
            Assert.True(ce.Find("owl").activeSelf);
            // Clicked, the owl is gone 2.1 seconds later.
            ce.Do("click owl", "wait 2.1");
            Assert.False(ce.Find("owl").activeSelf);
            // After the restart the profile holds owl_1 as 1, so the catch was saved.
            using var again = ce.Restart("MainMenuScene");
            Assert.Equal(1, Profile.GetCommonProperty("owl_1"));
        }

        [Fact]
        public void WhenAllObjectivesAreDoneTheLevelEndsWithItsResultAndTheMedalIsKept()
        {
            using var h = Playing();
            var ended = 0;
            // Counts end-of-level events; the level must end exactly once.
            CLevelConfig.Instance.EndLevelEvent.AddListener(() => ended++);
            GameController.Instance.GetSceneManager().AfterLevelCartoonScene = "Cartoon_2";     // as the map's button sets it
            Work(h, "farm");
            Work(h, "tree");
            Work(h, "quarry");
            Work(h, "bridge");
            // After the bridge the first goal still lacks 1: the farm's build stage does not count
            // toward it.
            Assert.Equal("Rebuild the farm and the bridge: 1", h.Get<Text>("objectives/list/objective(Clone)[1]/Text").text);
            Work(h, "tree");
            // The second farm work is the upgrade, which completes the first goal.
            Work(h, "farm");
            Assert.True(h.Get<Toggle>("objectives/list/objective(Clone)[1]").isOn);
            // Four catches of 15 gather 60 food, past the food goal's 50; each 5 second wait lets
            // the fishing spot come back.
            for (var i = 0; i < 4; i++)
            {
                Choose(h, "fishing_spot", 1);
                h.Do("wait 5");
            }
            Assert.True(h.Get<Toggle>("objectives/list/objective(Clone)[2]").isOn);
            Assert.Equal(0, ended);
            h.Do("click signal_fire");
            // Lighting the signal fire, the last goal, ends the level once.
            Assert.True(h.Until(() => ended == 1));
            Assert.True(h.Find("dialog").activeSelf);                                    // the end dialog
            // The level was finished inside the gold span, so the medal is 3.
            Assert.Equal(3, CLevelTiming.Instance.Medal);
            ReadDialog(h);
            // The result panel comes about 3 seconds after the dialog closes: hidden at 2.9
            // seconds, shown at 3.1.
            h.Do("wait 2.9");
            Assert.False(h.Find("level_result").activeSelf);
            h.Do("wait 0.2");
            // The clock shows one minute and some seconds.
            Assert.StartsWith("Time: 1:", h.Get<Text>("level_result/time").text);
            Assert.Equal("Level 1", h.Get<Text>("level_result/title").text);
            Assert.Equal(1, h.Get<Image>("level_result/medals/medal_3").color.a);
            Assert.Equal(3, Profile.GetLevelMedal(1));
            Assert.Equal(1, Profile.GetProperty("ach_no_boost"));                        // no skill was used

            // Continue goes to the cartoon set above; after it the map has Level 2 enabled.
            h.Do("click level_result/continue_button");
            Assert.True(h.WaitScene("Cartoon_2"));
            h.Do("scene MapScene");
            Assert.True(h.Get<MapLevelButton>("Level_2").IsEnabled);
        }

        [Fact]
        public void ReplayRestartsTheLevel()
        {
            using var h = Playing();
            // Replay is invoked straight on the button while the level is running.
            h.Get<Button>("level_result/replay_button").onClick.Invoke();
            // It goes to the loading screen within 0.1 seconds and, after Space, back to Level_1.
            Assert.True(h.WaitScene("LoadingScene", 0.1f));
            h.Do("wait 1", "key Space");
            Assert.True(h.WaitScene("Level_1"));
        }

        [Fact]
        public void TheMedalBarsRunDownInTurnButNotOnEasy()
        {
            using (var h = Playing())
            {
                var gold = h.Get<Image>("timer/medal_gold");
                // On normal the gold bar is about half at 60 seconds and gone by 120.1, when the
                // medal drops to 2 and silver is still full.
                h.Do("wait 60");
                Assert.InRange(gold.fillAmount, 0.49f, 0.51f);
                h.Do("wait 60.1");
                Assert.False(gold.gameObject.activeSelf);
                Assert.Equal(2, CLevelTiming.Instance.Medal);
                Assert.InRange(h.Get<Image>("timer/medal_silver").fillAmount, 0.99f, 1);
                // By 180.1 seconds silver has run out too and the medal is 1.
                h.Do("wait 60");
                Assert.Equal(1, CLevelTiming.Instance.Medal);
            }
            using (var h = Playing(DIFFICULTY_NAMES.EASY))
            {
                // On easy the timings round to 66, 66 and 132 seconds.
                Assert.Equal(new[] { 66f, 66f, 132f }, CLevelConfig.Instance.LevelTimings.Select(t => Mathf.Round(t)));
                // The bars are switched off, and after 300 seconds the medal is still 3.
                Assert.False(h.Get<Image>("level_bar").enabled);
                Assert.False(h.Get<Image>("timer/medal_gold").enabled);
                h.Do("wait 300");
                Assert.Equal(3, CLevelTiming.Instance.Medal);
            }
        }
    }
}
