/*
 * Plays the nuts level through the PlayHarness and checks lives, score, timer, medals and ripening
 * against the level's rules. Loaded opens Level_201 with its start panel still up, so a test can
 * change controller fields or re-init generators before closing it. Hearts counts disabled
 * Animators under the lives panel, Score reads the HUD text, and Place gives the squirrel state
 * and button name that belong to a nut. Nuts appear, ripen and fall in game time, so tests wait in
 * short steps and poll the scene instead of stepping the game directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game;
using NutsGame;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The nuts game (Level_201 as play/ builds it) and the rules it rests on.</summary>
    public class NutsTests
    {
        private static CProfileManager Profile => GameController.Instance.GetProfileManager();

        /// <summary>Level_201 with its start panel open: the controller's fields may change before it starts.</summary>
        private static PlayHarness Loaded(DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL) => MajongTests.Loaded("Level_201", difficulty);

        private static NutsGameController Controller(PlayHarness h) => h.Get<NutsGameController>("NutsCanvas");

        /// <summary>
        /// Counts the lives panel's disabled Animators, which these tests read as the lives left.
        /// </summary>
        private static int Hearts(PlayHarness h) => h.Find("lives-panel").GetComponentsInChildren<Animator>().Count(a => !a.enabled);

        private static string Score(PlayHarness h) => h.Get<Text>("score-text").text;

        /// <summary>The tree a nut grows on, named as the squirrel's state that catches it.</summary>
        private static string Place(Nut nut) => nut.transform.parent.name.Substring("Tree_".Length);

        [Fact]
        public void ANutsGameFromTheMapRunsUntilItsTimeIsOutThenShowsTheMedalByScore()
        {
            // A medal on level 2 is what opens Level_201.
            using var h = MapTests.Map(false, "MapScene", (2, 1));
            h.Do("click Level_201", "wait 2", "key Return");
            Assert.True(h.WaitScene("Level_201"));
            h.Do("click start_panel/close", "click dialog/next");
            var gameStart = Time.time;
            Assert.Equal((3, "0"), (Hearts(h), Score(h)));

            // A player who catches every common and good nut and lets the bad ones fall.
            var seen = new Dictionary<Nut, float>();
            // Each nut's first sighting relative to the game start, paired with the time from that
            // sighting until it was seen falling; its seen entry is then set to -1 so each fall is
            // recorded once.
            var ripening = new List<(float start, float time)>();
            var result = h.Find("level_result");
            // Runs until the result panel shows, with 200 s of game time as an upper bound.
            while (!result.activeSelf && Time.time < 200)
            {
                foreach (var nut in Object.FindObjectsOfType<Nut>())
                {
                    if (!seen.ContainsKey(nut))
                        seen[nut] = Time.time;
                    else if (nut.CurrentStage == Nut.Stages.FALLING && seen[nut] > 0)
                    {
                        ripening.Add((seen[nut] - gameStart, Time.time - seen[nut]));
                        seen[nut] = -1;
                    }
                }
                // Picks the lowest ripe or falling nut that is not bad, and switches the squirrel
                // only when it is not already in that nut's state.
                var next = Object.FindObjectsOfType<Nut>().Where(n => n.Type != Nut.Types.BAD && n.CurrentStage >= Nut.Stages.RIPE)
                    .OrderBy(n => n.transform.position.y).FirstOrDefault();
                if (next != null && !h.Find("Squirrel/" + Place(next)).activeSelf)
                    h.Do("click " + Place(next) + "Button");
                h.Do("wait 0.1");
            }
            Assert.True(result.activeSelf);
            // The result pauses the game by setting timeScale to 0.
            Assert.Equal(0, Time.timeScale);
            var controller = Controller(h);
            Assert.True(controller.TimeOnLevel > 90);                 // good nuts added time
            Assert.InRange(h.Get<Image>("timeline").fillAmount, 0, 0.01f);
            var score = int.Parse(Score(h));
            // The same thresholds as the medal rule test: 18, 14 and 10.
            var medal = score >= 18 ? 3 : score >= 14 ? 2 : score >= 10 ? 1 : 0;
            Assert.Equal("Nuts caught: " + score, h.Get<Text>("level_result/time").text);
            Assert.Equal(System.Math.Max(medal, 1), Profile.GetLevelMedal(201));     // finishing keeps one at least
            // The bounds leave room for sightings polled every 0.1 s.
            Assert.InRange(ripening.First().time, 4.9f, 5.2f);        // ripening speeds up every 30 s
            Assert.InRange(ripening.Last(r => r.start > 62).time, 3.9f, 4.2f);

            h.Do("click replay_button", "wait 2", "key Return");
            Assert.True(h.WaitScene("Level_201"));
            h.Do("click start_panel/close", "click dialog/next", "wait 1");
            // A replay restores timeScale, all three lives and a zero score.
            Assert.Equal((1f, 3, "0"), (Time.timeScale, Hearts(h), Score(h)));
        }

        [Fact]
        public void ANutRipensThroughItsStagesInOrderAndFallsToTheGroundInFallDownTime()
        {
            using var h = Loaded();
            h.Do("click start_panel/close", "click dialog/next");
            // A nut made by hand, outside any tree, so only the test moves it through its stages.
            var nut = Object.Instantiate(Controller(h).CommonNutPrefab, new Vector3(0, 2, 0), Quaternion.identity);
            float crushedAt = 0;
            nut.OnNutCrushedEvent.AddListener(n => crushedAt = Time.time);
            // Steps from SMALL_GREEN up to FALLING one NextStage at a time. At each stage, the
            // only child renderer found must be named after the stage in lower case.
            for (var stage = Nut.Stages.SMALL_GREEN; ; stage++)
            {
                Assert.Equal(stage, nut.CurrentStage);
                Assert.Equal(new[] { stage.ToString().ToLowerInvariant() }, nut.GetComponentsInChildren<SpriteRenderer>().Select(s => s.name));
                if (stage == Nut.Stages.FALLING)
                    break;
                nut.NextStage();
            }
            // NextStage at FALLING leaves it FALLING.
            nut.NextStage();
            Assert.Equal(Nut.Stages.FALLING, nut.CurrentStage);
            var start = Time.time;
            h.Do("wait 2.5");
            // The crush comes within the last 0.1 s of FallDownTime after the fall began, then
            // splinters show, and later the object is destroyed; Unity's equality makes a
            // destroyed object compare equal to null.
            Assert.InRange(crushedAt - start, nut.FallDownTime - 0.1f, nut.FallDownTime);
            Assert.Equal("nut_splinters", nut.GetComponentInChildren<SpriteRenderer>().sprite.name);
            h.Do("wait 3");
            Assert.True(nut == null);
        }

        /// <summary>
        /// A thousand nuts from one generator; the shares of bad and good nuts must each fall
        /// within 0.05 of the configured values.
        /// </summary>
        [Theory]
        [InlineData(0.13f, 0.13f)]
        [InlineData(0.5f, 0.25f)]
        [InlineData(0f, 1f)]
        public void RuleAGeneratorPicksABadNutByItsChanceAGoodOneByItsChanceElseACommonOne(float bad, float good)
        {
            using var h = Loaded();
            var controller = Controller(h);
            var generator = new GameObject("Tree_Test").AddComponent<NutGenerator>();
            generator.Init(new NutGenerator.NutGeneratorConfig
            {
                CommonNut = controller.CommonNutPrefab, GoodNut = controller.GoodNutPrefab, BadNut = controller.BadNutPrefab,
                BadNutChancePercent = bad, GoodNutChancePercent = good, RipeTime = 5,
            });
            var types = new List<Nut.Types>();
            for (var i = 0; i < 1000; i++)
            {
                var nut = generator.GenerateNut();
                Assert.Null(generator.GenerateNut());                 // one nut at a time
                types.Add(nut.Type);
                // Each nut is ended by hand before the next: its coroutines are stopped, its
                // caught event is fired and its object is destroyed.
                generator.StopAllCoroutines();
                nut.OnNutCaughtEvent.Invoke(nut);
                Object.Destroy(nut.gameObject);
            }
            Assert.InRange(types.Count(t => t == Nut.Types.BAD) / 1000f, bad - 0.05f, bad + 0.05f);
            Assert.InRange(types.Count(t => t == Nut.Types.GOOD) / 1000f, good - 0.05f, good + 0.05f);
        }

        /// <summary>
        /// Scores of 9, 10, 14, 17 and 18 sit on both sides of the 10, 14 and 18 thresholds.
        /// </summary>
        [Theory]
        [InlineData(9, 0)]
        [InlineData(10, 1)]
        [InlineData(14, 2)]
        [InlineData(17, 2)]
        [InlineData(18, 3)]
        public void RuleTheMedalIsGoldFrom18SilverFrom14BronzeFrom10(int score, int medal)
        {
            using var h = Loaded();
            GameController.Instance.CurrentLevelNumber = 201;
            h.Do("click start_panel/close", "click dialog/next");
            var controller = Controller(h);
            // Sets the private _score by reflection and zeroes TimeOnLevel, so the level ends with
            // that score within the 0.2 s wait.
            typeof(NutsGameController).GetField("_score", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, score);
            controller.TimeOnLevel = 0;
            h.Do("wait 0.2");
            Assert.Equal("Nuts caught: " + score, h.Get<Text>("level_result/time").text);
            var medals = h.Find("level_result/medals").GetComponentsInChildren<Image>();
            Assert.Equal(medal, medals.Count(m => m.color.a == 1));
            // The saved medal is at least 1, even for a score below 10.
            Assert.Equal(System.Math.Max(medal, 1), Profile.GetLevelMedal(201));
        }

        /// <summary>
        /// A missed common or good nut costs a life, and so does a caught bad nut; a caught common
        /// or good nut scores 1. With the owl shown, the owl rows lose nothing and score nothing.
        /// </summary>
        [Theory]
        [InlineData(Nut.Types.COMMON, false, false, 1, "0")]
        [InlineData(Nut.Types.GOOD, false, false, 1, "0")]
        [InlineData(Nut.Types.BAD, false, false, 0, "0")]
        [InlineData(Nut.Types.COMMON, true, false, 0, "1")]
        [InlineData(Nut.Types.GOOD, true, false, 0, "1")]
        [InlineData(Nut.Types.BAD, true, false, 1, "0")]
        [InlineData(Nut.Types.COMMON, false, true, 0, "0")]
        [InlineData(Nut.Types.BAD, true, true, 0, "0")]
        public void RuleACommonOrGoodNutCrushedOrABadOneCaughtCostsALifeUnlessTheOwlIsShown(Nut.Types type, bool caught, bool owl, int lost, string score)
        {
            using var h = Loaded();
            var controller = Controller(h);
            // One nut at a time; the owl period is 0.1 s and its duration 100 s, with probability
            // 1 or 0, so in these rows the owl is either up almost at once or never.
            controller.MaxSimultaneousNuts = 1;
            controller.OwlPeriod = 0.1f;
            controller.OwlDuration = 100;
            controller.OwlProbability = owl ? 1 : 0;
            var prefab = type == Nut.Types.BAD ? controller.BadNutPrefab : type == Nut.Types.GOOD ? controller.GoodNutPrefab : controller.CommonNutPrefab;
            // Every generator gets this row's prefab for all three kinds, so the first nut is of
            // the row's type.
            foreach (var generator in Object.FindObjectsOfType<NutGenerator>())
                generator.Init(new NutGenerator.NutGeneratorConfig { CommonNut = prefab, GoodNut = prefab, BadNut = prefab, RipeTime = 1 });
            h.Do("click start_panel/close", "click dialog/next");
            Nut nut = null;
            // Polls for up to 10 s for the first nut.
            for (var i = 0; i < 500 && nut == null; i++)
            {
                h.Do("wait 0.02");
                nut = Object.FindObjectOfType<Nut>();
            }
            // A miss sends the squirrel to any listed place other than the nut's own.
            var place = caught ? Place(nut) : MiniGameScenes.NutPlaces.First(p => p != Place(nut));
            h.Do("click " + place + "Button");
            var ended = false;
            nut.OnNutCaughtEvent.AddListener(n => ended = true);
            nut.OnNutCrushedEvent.AddListener(n => ended = true);
            // Waits up to 5 s for either the caught or the crushed event.
            for (var i = 0; i < 250 && !ended; i++)
                h.Do("wait 0.02");
            Assert.True(ended);
            h.Do("wait 0.2");                                          // the HUD's next update
            Assert.Equal(owl, h.Find("Owl").activeSelf);
            Assert.Equal((3 - lost, score), (Hearts(h), Score(h)));
            // Time starts at 90, and only a caught good nut adds GoodNutTimeBonus.
            Assert.Equal(90 + (caught && type == Nut.Types.GOOD ? controller.GoodNutTimeBonus : 0), controller.TimeOnLevel);
        }

        [Fact]
        public void TwoNutsCrushedTogetherOnTheLastLifeEndTheGame()
        {
            using var h = Loaded();
            var controller = Controller(h);
            // Owl off and every nut common, so each crushed nut costs exactly one life.
            controller.OwlProbability = 0;
            var common = controller.CommonNutPrefab;
            foreach (var generator in Object.FindObjectsOfType<NutGenerator>())
                generator.Init(new NutGenerator.NutGeneratorConfig { CommonNut = common, GoodNut = common, BadNut = common, RipeTime = 5 });
            h.Do("click start_panel/close", "click dialog/next");
            for (var round = 0; round < 2; round++)                    // three lives, then one
            {
                Nut[] Growing() => Object.FindObjectsOfType<Nut>().Where(n => n.CurrentStage < Nut.Stages.RIPE).ToArray();
                // Waits for two nuts still growing, moves them away from the squirrel and forces
                // both to FALLING, so each round crushes two nuts together and costs two lives.
                Assert.True(h.Until(() => Growing().Length == 2));
                var nuts = Growing();
                for (var i = 0; i < 2; i++)                             // away from the squirrel, falling together
                {
                    nuts[i].transform.position = new Vector3(7 + i, 3, 0);
                    while (nuts[i].CurrentStage != Nut.Stages.FALLING)
                        nuts[i].NextStage();
                }
                h.Do("wait 2.2");
            }
            Assert.True(h.Find("level_result").activeSelf);
        }

        [Fact]
        public void EasyGivesTwoMoreLives()
        {
            using var h = Loaded(DIFFICULTY_NAMES.EASY);
            h.Do("click start_panel/close", "click dialog/next");
            // Easy starts with five hearts, two more than the three on normal.
            Assert.Equal(5, Hearts(h));
        }
    }
}
