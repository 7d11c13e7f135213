/*
 * Plays Level_2 through the PlayHarness and drives its objects by clicks, choice menus and the
 * Work and Choose helpers from LevelTests, then checks scene state, counts, objectives and awards.
 * Objects found by path are read back to see the result of each step, and AwardsTests.Received is
 * taken before a step and compared after it, so it holds only the awards that came in between. A
 * few tests start components by hand, such as a chain of timed events, a countdown or the
 * crystals' turns, to check their timing and matching rules.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static game.Crystal.CrystalStates;
using static Tests.LevelTests;

namespace Tests
{
    /// <summary>Level 2's jobs (heroes, ice, the dome, the Nanuk quest, crystals, timed objects, awards), through the scene play/ builds.</summary>
    public class Level2Tests
    {
        /// <summary>Level 2 with its start panel closed and its dialog read.</summary>
        internal static PlayHarness Playing2() => Playing(scene: "Level_2");

        /// <summary>
        /// Read anew on each access; Nanuk is skipped because he is also a CHero and would
        /// otherwise be found first.
        /// </summary>
        internal static CHero Hero => CUnitController.Instance.GetWorkers().OfType<CHero>().First(w => !(w is Nanuk));

        /// <summary>True once the character stands on the road point nearest the object at path.</summary>
        internal static bool At(PlayHarness h, Component who, string path) =>
            (Vector2)who.transform.position == (Vector2)CWaypoints.Instance.GetNearPoint(h.Find(path).transform.position).position;

        /// <summary>
        /// The path to the n-th button of the choice menu that opens under a clicked object.
        /// </summary>
        private static string Menu(string obj, int n) => obj + "/choice_menu(Clone)/buttons/choice_button(Clone)[" + n + "]";

        [Fact]
        public void TheAltarMakesTheHeroGoldAndCallsAMagicWorkerAndTasksForAbsentHeroesAlarmTheirAltars()
        {
            using var h = Playing2();
            var normal = Tint(h, "MagickAltar");
            // A task for the gold hero while he is still plain lights up the Magick altar rather
            // than taking the task, so no check mark appears.
            h.Do("click rune_stone", "wait 0.3");                                      // needs the gold hero
            Assert.True(Tint(h, "MagickAltar") > normal);
            Assert.Null(h.Find("rune_stone/check_mark(Clone)"));
            h.Do("click bifrost", "wait 0.3");                                         // needs Heimdall
            Assert.True(Tint(h, "HeimdallAltar") > normal);

            var upgraded = 0;
            // Counts upgrade events, to see that exactly one comes.
            Hero.OnHeroUpgrade.AddListener(() => upgraded++);
            h.Do("click MagickAltar", "click " + Menu("MagickAltar", 1));
            // The hero's image goes off while he is upgraded and comes back on within 4 seconds.
            Assert.True(h.Until(() => !Hero.transform.Find("image").gameObject.activeSelf, 5));   // gone into the light
            Assert.True(h.Until(() => upgraded == 1, 3));
            Assert.Equal(E_PEOPLE_TYPE.E_HERO_BIG_GOLD, Hero.hero_type);
            Assert.Equal("hero_big_gold", h.Get<SpriteRenderer>("house/hero/image").sprite.name);
            Assert.True(h.Find("house/hero/image/upgrade_animation").activeSelf);
            Assert.Equal("Velund", h.Get<Text>("achievement/name").text);
            Assert.True(h.Until(() => h.Find("house/hero/image").activeSelf, 4));       // back after 3.5 s

            // The altar's second choice calls the magic worker into slot 3, who can then work the
            // rune stone.
            Choose(h, "MagickAltar", 2);
            Assert.True(h.Find("house/workers/3").activeSelf);
            Work(h, "rune_stone");
            Assert.False(h.Find("rune_stone").activeSelf);
        }

        [Fact]
        public void HeroesWalkToASpotAndTurnToThePlayerThenAtTheEndGoToTheFinishAndDance()
        {
            using var h = Playing2();
            for (var i = 0; i < 8; i++)
                h.Do("click ice_dome");
            Assert.True(h.Until(() => At(h, Hero, "ice_dome"), 8));
            Assert.Contains("state=Idle", h.Do("show house/hero/image"));

            // Invoking the end event directly sends him to the finish, where he starts dancing
            // only after a delay and the fish hole is closed.
            CLevelConfig.Instance.EndLevelEvent.Invoke();
            Assert.True(h.Until(() => At(h, Hero, "finish_point"), 6));
            Assert.DoesNotContain("state=dance", h.Do("show house/hero/image"));
            h.Do("wait 2");
            Assert.Contains("state=dance", h.Do("show house/hero/image"));
            Assert.False(h.Find("fish_hole").activeSelf);                                  // shut down for good
        }

        [Fact]
        public void IceBlocksItsObjectUntilClickedAndTheObjectCannotBeFrozenAgainForAMoment()
        {
            using var h = Playing2();
            Assert.NotNull(h.Find("woodpile/ice(Clone)"));                                // the frost at the start
            var woodpile = h.Get<CRepeatable>("woodpile");
            // The click removes the ice but doesn't start the work on the woodpile.
            h.Do("click woodpile");                                                      // the click hits the ice
            Assert.Null(h.Find("woodpile/ice(Clone)"));
            Assert.False(woodpile.IsWorkTarget);
            var freeze = h.Get<ChainOfInteraction>("frost").Interactions[0];
            // Freezing again right after the thaw does nothing; 0.6 seconds later the same call
            // freezes the woodpile anew.
            freeze.Invoke();
            h.Do("wait 0.1");
            Assert.Null(h.Find("woodpile/ice(Clone)"));
            h.Do("wait 0.5");
            freeze.Invoke();
            h.Do("wait 0.1");
            Assert.NotNull(h.Find("woodpile/ice(Clone)"));
            // Unfreeze is called directly; after it a click makes the woodpile a work target.
            h.Get<CFreezeableObject>("woodpile").Unfreeze();
            h.Do("wait 0.1", "click woodpile");
            Assert.True(woodpile.IsWorkTarget);
        }

        [Fact]
        public void TheBrazierFlareRingGrowsAndBreaksTheIceItReaches()
        {
            using var h = Playing2();
            // Waits for the frost's second step, so both the fish hole and the woodpile hold ice.
            h.Do("wait 16");                                                             // the frost's second step
            Assert.NotNull(h.Find("fish_hole/ice(Clone)"));
            Assert.NotNull(h.Find("woodpile/ice(Clone)"));
            h.Do("click brazier");
            Assert.True(h.Until(() => h.Find("brazier/flare_ring").activeSelf, 8));
            var ring = h.Get<CircleCollider2D>("brazier/flare_ring");
            h.Do("wait 1");
            // One second after the ring shows its radius is between 3 and 5; it reaches the fish
            // hole, 6 away, before the woodpile, 9 away.
            Assert.InRange(ring.radius, 3, 5);
            Assert.True(h.Until(() => h.Find("fish_hole/ice(Clone)") == null, 1));       // 6 away
            Assert.NotNull(h.Find("woodpile/ice(Clone)"));
            Assert.True(h.Until(() => h.Find("woodpile/ice(Clone)") == null, 1.5f));     // 9 away
            Assert.True(h.Until(() => !h.Find("brazier/flare_ring").activeSelf, 1));
        }

        [Fact]
        public void TheDomeCracksThroughItsStatesWithItsBarThenBreaks()
        {
            using var h = Playing2();
            var received = AwardsTests.Received();
            for (var i = 1; i <= 7; i++)
            {
                h.Do("click ice_dome");
                // Each click fills an eighth of the bar: after 3 clicks it reads 0.375.
                Assert.Equal(i / 8f, h.Get<Image>("ice_dome/time_bar/fill").fillAmount, 3);
            }
            Assert.True(h.Find("ice_dome/state_3").activeSelf);
            h.Do("click ice_dome");
            Assert.True(h.Find("ice_dome/state_4").activeSelf);
            Assert.False(h.Find("ice_dome/time_bar").activeSelf);
            // The break shows state 4 at once, but the objective is done, the dome hidden and the
            // woodpile thawed only a second later.
            Assert.False(CObjectivesController.Instance.GetObjectiveByIndex(0).IsCompleted);
            Assert.NotNull(h.Find("woodpile/ice(Clone)"));
            h.Do("wait 1");
            Assert.False(h.Find("ice_dome").activeSelf);
            Assert.Null(h.Find("woodpile/ice(Clone)"));                                  // the woodpile thaws
            Assert.True(CObjectivesController.Instance.GetObjectiveByIndex(0).IsCompleted);
            // Only the igloo award arrives in that time.
            Assert.Equal(new[] { AwardType.IGLOO }, received);
            Assert.Equal("Igloo", h.Get<Text>("achievement/name").text);
        }

        [Fact]
        public void TheTrumpetOpensTheForcePlaceWhereNanukFightsThenComesHomeAndIsTamed()
        {
            using var h = Playing2();
            var nanuk = h.Get<Nanuk>("nanuk");
            var home = nanuk.transform.position;
            Work(h, "trumpet");
            Assert.False(h.Find("force_place/force_dome").activeSelf);
            Assert.False(h.Get<CRepairable>("force_place").InteractionDisabled);
            var bar = h.Get<Image>("force_place/time_bar/fill");
            // Working the trumpet opens the force place and starts its bar, just above empty.
            Assert.InRange(bar.fillAmount, 0.01f, 0.2f);

            h.Do("click force_place");
            Assert.True(h.Until(() => At(h, nanuk, "force_place/nanuk_position"), 10));
            // Nanuk weighs nothing as an obstacle while he is at the force place.
            Assert.Equal(0, h.Get<CObstacle>("nanuk").DangerWeight);
            h.Do("wait 0.1");
            Assert.Contains("state=attack", h.Do("show nanuk/image"));
            var paused = bar.fillAmount;
            Assert.True(h.Until(() => nanuk.transform.position == home, 8));
            // The bar holds still while Nanuk is away and moves again once he is home, where his
            // danger weight goes back to 1.
            Assert.Equal(paused, bar.fillAmount);                                        // stood still while he was away
            h.Do("wait 1");
            Assert.True(bar.fillAmount > paused);
            Assert.Equal(1, h.Get<CObstacle>("nanuk").DangerWeight);

            Assert.True(h.Until(AllHome, 10));
            var received = AwardsTests.Received();
            // Once the workers are home, working Nanuk tames him, which completes the second
            // objective, shuts the force place and the trumpet, and gives only the Nanuk award.
            Work(h, "nanuk");                                                             // the fang tames him
            Assert.False(h.Find("nanuk").activeSelf);
            Assert.True(CObjectivesController.Instance.GetObjectiveByIndex(1).IsCompleted);
            Assert.False(h.Find("force_place/time_bar").activeSelf);
            Assert.True(h.Get<CRepairable>("force_place").InteractionDisabled);
            Assert.True(h.Get<CRepairable>("trumpet").InteractionDisabled);
            Assert.Equal(new[] { AwardType.NANUK }, received);
        }

        [Fact]
        public void TurningTheCrystalsShowsTheStateTheyMatch()
        {
            using var h = Playing2();
            var received = AwardsTests.Received();
            h.Do("click crystal_a", "click " + Menu("crystal_a", 1));
            // Turning crystal A alone shows the glow; turning B then swaps the glow for the
            // bridge.
            Assert.True(h.Until(() => h.Find("crystal_glow").activeSelf, 8));
            Assert.False(h.Find("light_bridge").activeSelf);
            h.Do("click crystal_b", "click " + Menu("crystal_b", 1));
            Assert.True(h.Until(() => h.Find("light_bridge").activeSelf, 8));
            Assert.False(h.Find("crystal_glow").activeSelf);
            Assert.Equal(new[] { AwardType.STAR }, received);
            // The hero then walks to the bridge's nearest road point.
            Assert.True(h.Until(() => At(h, Hero, "light_bridge"), 8));              // the hero goes to look at it
        }

        [Fact]
        public void TheFishingHoleIsShutForItsCooldownAndComesBackReset()
        {
            using var h = Playing2();
            h.Do("click fish_hole");                                                    // breaks the ice of the frost
            // The second click sends a worker to fish; once all are home the food reads 45.
            h.Do("click fish_hole");
            Assert.True(h.Until(() => !h.Find("fish_hole").activeSelf, 8));
            Assert.True(h.Until(AllHome, 8));
            Assert.Equal("45", Count(h, "food"));
            h.Do("wait 5");
            // The hole stays shut for at least 5 seconds and is back within 10, with its stage
            // reset to fish.
            Assert.False(h.Find("fish_hole").activeSelf);
            Assert.True(h.Until(() => h.Find("fish_hole").activeSelf, 5));
            Assert.Equal("fish", h.Get<CResource>("fish_hole").CurrentStage.StageName);
        }

        [Fact]
        public void TheFrostChainFreezesInTurnOverItsTimeAndAgain()
        {
            using var h = Playing2();
            h.Do("click woodpile");
            Assert.Null(h.Find("woodpile/ice(Clone)"));
            // The clicked woodpile stays thawed; the fish hole freezes between 14.8 and 15.1
            // seconds.
            h.Do("wait 14.8");
            Assert.Null(h.Find("fish_hole/ice(Clone)"));
            h.Do("wait 0.3");
            Assert.NotNull(h.Find("fish_hole/ice(Clone)"));                             // 15 s: its half of 30
            Assert.Null(h.Find("woodpile/ice(Clone)"));
            h.Do("wait 15");
            Assert.NotNull(h.Find("woodpile/ice(Clone)"));                              // and round again
        }

        [Fact]
        public void TheTrollCaveSendsTrollsAlongItsRouteUntilItIsWrecked()
        {
            using var h = Playing2();
            // The first troll comes within 3.1 seconds.
            h.Do("wait 3.1");
            var troll = h.Get<CEnemy>("troll(Clone)");
            Assert.True(h.Until(() => troll.transform.position.y < 0.1f, 5));           // down its route
            h.Do("click troll(Clone)");
            // Unity's equality with null is true once the troll is destroyed, so this waits for
            // the fight to end.
            Assert.True(h.Until(() => troll == null, 15));                              // the hero fought it
            Assert.True(h.Until(() => h.Find("troll(Clone)") != null, 4));              // the next one
            Work(h, "troll_cave");
            Assert.True(CObjectivesController.Instance.GetObjectiveByIndex(2).IsCompleted);
            // Once the cave is wrecked the third objective is done, and the troll count doesn't
            // grow over the next 7 seconds.
            var trolls = Object.FindObjectsOfType<CEnemy>().Length;
            h.Do("wait 7");
            Assert.True(Object.FindObjectsOfType<CEnemy>().Length <= trolls);
        }

        [Fact]
        public void TheSnowdriftSlowsTheWorkersWhoCrossIt()
        {
            using var h = Playing2();
            h.Do("click crystal_a", "click " + Menu("crystal_a", 1));
            // A worker sent to the crystal crosses the snowdrift above y 1.4, where his speed is 2
            // and the slow particles are on.
            var worker = CUnitController.Instance.GetWorkers().First(w => !w.isInactive && !w.IsFreeState());
            Assert.True(h.Until(() => worker.transform.position.y > 1.4f, 5));
            h.Do("wait 0.1");
            Assert.Equal(2, worker.Speed);
            Assert.True(worker.transform.Find("slow_particle").gameObject.activeSelf);
        }

        [Fact]
        public void TheRuneStoneRaisesTheWoodIncomeFlatAndPercent()
        {
            using var h = Playing2();
            Choose(h, "MagickAltar", 1);
            // Waits out the hero's upgrade so that he can work the rune stone.
            h.Do("wait 4");
            Work(h, "rune_stone");
            // The first click breaks the woodpile's ice, so the work needs a second one.
            h.Do("click woodpile");
            Work(h, "woodpile");
            Assert.Equal("50", Count(h, "wood"));                                         // 10 * 150 / 100 + 5
        }

        [Fact]
        public void TheCountdownCountsDownAndCallsBack()
        {
            using var h = Playing2();
            var called = 0;
            // A 65-second countdown: 64.9 seconds left shows as 1:04, and the callback runs once,
            // only after the full 65.
            h.Get<CountDownTimer>("countdown").StartTimer(65, () => called++);
            h.Do("wait 0.1");
            Assert.Equal("1:04", h.Get<Text>("countdown/Text").text);
            h.Do("wait 64.8");
            Assert.Equal(0, called);
            h.Do("wait 0.2");
            Assert.Equal("0:00", h.Get<Text>("countdown/Text").text);
            Assert.Equal(1, called);
        }

        [Fact]
        public void ExchangesAtTheTraderEarnTheTradeAwardOnce()
        {
            using var h = Playing2();
            var received = AwardsTests.Received();
            Choose(h, "trader", 1);
            // One exchange at the trader leaves wood at 10 and gold at 30 and gives the trade
            // award; a second exchange gives no other award.
            Assert.Equal("10", Count(h, "wood"));
            Assert.Equal("30", Count(h, "gold"));
            Assert.Equal("Trader", h.Get<Text>("achievement/name").text);
            Choose(h, "trader", 2);
            Assert.Equal(new[] { AwardType.TRADE }, received);
        }

        [Fact]
        public void AChainPadsMissingTimesWithOneScalesThemToItsFullTimeAndFiresZeroTimesAtOnce()
        {
            using var h = Playing2();
            var fired = new List<int>();
            var chain = new GameObject("chain").AddComponent<ChainOfInteraction>();
            chain.Interactions = Enumerable.Range(0, 3).Select(i =>
            {
                var e = new UnityEvent();
                e.AddListener(() => fired.Add(i));
                return e;
            }).ToArray();
            // One time for three events: it is padded with 1 to 2, 1, 1, sum 4, then scaled to the
            // full 8, giving 4, 2, 2.
            chain.Times = new[] { 2f };
            chain.StartInteraction(8);
            Assert.Equal(new[] { 4f, 2f, 2f }, chain.Times);
            // The first event fires at the start, the second after 4 seconds, the third 2 seconds
            // after that.
            Assert.Equal(new[] { 0 }, fired);
            h.Do("wait 4.1");
            Assert.Equal(new[] { 0, 1 }, fired);
            h.Do("wait 2");
            Assert.Equal(new[] { 0, 1, 2 }, fired);

            fired.Clear();
            chain.Times = new[] { 0f, 0f, 0f };
            chain.StartInteraction(5);
            // All-zero times stay zero, so all three events fire during the start call itself.
            Assert.Equal(new[] { 0f, 0f, 0f }, chain.Times);
            Assert.Equal(new[] { 0, 1, 2 }, fired);
        }

        [Theory]
        [InlineData(LEFT, LEFT, "light_bridge")]      // the first state matches before the second
        [InlineData(LEFT, RIGHT, "crystal_glow")]
        [InlineData(RIGHT, LEFT, null)]                // the state without conditions: nothing shown
        [InlineData(RIGHT, LEFT, null, true)]          // no state matches: nothing shown either
        public void TheCrystalsSwitchToTheFirstStateThatMatches(Crystal.CrystalStates a, Crystal.CrystalStates b, string shown, bool noEmptyState = false)
        {
            using var h = Playing2();
            if (noEmptyState)
                h.Get<CrystalsStateMachine>("crystals").States.RemoveAt(2);
            var star = AwardsTests.Received();
            void Turn(string crystal, Crystal.CrystalStates state)
            {
                if (state == LEFT)
                    h.Get<Crystal>(crystal + "/image").TurnLeft();
                else
                    h.Get<Crystal>(crystal + "/image").TurnRight();
            }
            // Both crystals are first turned left, which matches the first state, so every row
            // gets the star award before its own turns.
            Turn("crystal_a", LEFT);
            Turn("crystal_b", LEFT);
            Turn("crystal_a", a);
            Turn("crystal_b", b);
            foreach (var managed in new[] { "light_bridge", "crystal_glow" })
                Assert.Equal(managed == shown, h.Find(managed).activeSelf);
            Assert.Equal(new[] { AwardType.STAR }, star);
        }

        [Theory]
        [InlineData(1, 1)]                             // the first click shows state 1 at once
        [InlineData(3, 1)]
        [InlineData(4, 2)]                             // 4 * 4 / 8
        [InlineData(6, 3)]
        public void TheDomeShowsTheStateOfItsShareOfClicks(int clicks, int state)
        {
            using var h = Playing2();
            // The state is the click count times 4 over 8, rounded down: 3 clicks give 1.5, so
            // state 1; 6 clicks give state 3.
            for (var i = 0; i < clicks; i++)
                h.Do("click ice_dome");
            // Exactly the expected state among the five is active.
            for (var i = 0; i < 5; i++)
                Assert.Equal(i == state, h.Find("ice_dome/state_" + i).activeSelf);
        }

        [Fact]
        public void WhenTheTrumpetTimeRunsOutTheQuestResetsAndTheTrumpetCostsItsRepeatPrice()
        {
            using var h = Playing2();
            Work(h, "trumpet");
            Assert.True(h.Get<CSubObjectiveStage>("trumpet").IsCompleted);
            // Working the trumpet completes its sub-objective and takes its cost from the food,
            // leaving 30.
            Assert.Equal("30", Count(h, "food"));
            // When the quest's bar runs out within 30 seconds, the dome is back, the force place
            // is shut and the trumpet can be used again.
            Assert.True(h.Until(() => !h.Find("force_place/time_bar").activeSelf, 30));
            Assert.True(h.Find("force_place/force_dome").activeSelf);
            Assert.True(h.Get<CRepairable>("force_place").InteractionDisabled);
            var trumpet = h.Get<CRepairable>("trumpet");
            Assert.False(trumpet.InteractionDisabled);
            // The trumpet's next stage asks 20 of the first base resource, and the sub-objective
            // is undone.
            Assert.Equal(20, trumpet.CurrentStage.Price.Resources[ResourceList.BaseResources[0]]);
            Assert.False(h.Get<CSubObjectiveStage>("trumpet").IsCompleted);
            Assert.Equal("Tame Nanuk: 2", h.Get<Text>("objectives/list/objective(Clone)[2]/Text").text);   // both steps to do again
            Work(h, "trumpet");
            // Using the trumpet a second time takes those 20, leaving 10, and opens the force
            // place again.
            Assert.Equal("10", Count(h, "food"));
            Assert.False(h.Find("force_place/force_dome").activeSelf);
        }
    }
}
