/*
 * Pins down the rules under a level's jobs: resource-list arithmetic and comparisons, paying
 * prices, income bonuses, the road search over the waypoints, picking a worker, waits, image
 * pivots, stages needing several workers, resets, sub-objectives and the medal timer. Every test
 * but the first opens Level_1 through the statically imported LevelTests.Playing and disposes the
 * harness when the test ends. The first needs only sprites as keys and starts from Engine.Fresh
 * instead. Level, Roads and Base are read anew at each use, so each test sees the singletons of
 * the scene it has loaded.
 */
using System.Linq;
using game;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.LevelTests;

namespace Tests
{
    /// <summary>The rules a level's jobs rest on, on the Level_1 scene play/ builds.</summary>
    public class LevelRulesTests
    {
        private static CLevelController Level => CLevelController.Instance;
        private static CWaypoints Roads => CWaypoints.Instance;
        /// <summary>
        /// Index 0 is food, 1 is wood and 2 is stone, as the shown counts below bear out.
        /// </summary>
        private static Sprite Base(int i) => ResourceList.BaseResources[i];

        [Fact]
        public void ResourceListArithmeticAndComparisons()
        {
            Engine.Fresh();
            Sprite a = Build.Sprite("a"), b = Build.Sprite("b");
            // Made straight from a blank 1x1 texture rather than through Build.Sprite; IsEmpty
            // below passes over it even with a count of 5.
            var hidden = Sprite.Create(new Texture2D(1, 1), new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero);
            // x holds a:3 and b:-2, y holds a:1; each result below is traced from these.
            var x = LevelScenes.Res((a, 3), (b, -2));
            var y = LevelScenes.Res((a, 1));

            // 3 + 1 = 4 on a; the sum is a new list.
            Assert.Equal(4, (x + y)[a]);
            Assert.Equal(3, x[a]);                                                   // operands are not changed
            // On a, 1 - 3 = -2; b is absent from y, so it reads 0 - (-2) = 2.
            Assert.Equal(new[] { -2, 2 }, new[] { (y - x)[a], (y - x)[b] });        // a key missing on the left goes negative
            // On a, 3 * 1 = 3; on b, -2 * 0 = 0.
            Assert.Equal(new[] { 3, 0 }, new[] { (x * y)[a], (x * y)[b] });         // a key missing on the right gives 0
            // x >= y checks only a, and 3 >= 1; y >= x also checks x's b and fails already on a,
            // since 1 < 3.
            Assert.True(x >= y);                                                     // only the right side's keys count
            Assert.False(y >= x);
            Assert.True(y <= x);
            // A key never added reads as 0 rather than throwing.
            Assert.Equal(0, x[Build.Sprite("c")]);

            // a's 3 reads as 0 afterwards while b's -2 stays, so only what is owed is left.
            x.RemovePositiveValues();
            Assert.Equal(new[] { 0, -2 }, new[] { x[a], x[b] });
            Assert.True(LevelScenes.Res((hidden, 5)).IsEmpty());                    // hidden resources don't count
            // One shown resource with a count of 1 is enough to make the list non-empty.
            Assert.False(LevelScenes.Res((hidden, 5), (a, 1)).IsEmpty());
        }

        [Fact]
        public void APriceIsPaidWholeOrNotAtAllAndTheShortfallIsWhatIsLacking()
        {
            using var h = Playing();
            var price = LevelScenes.Res((Base(1), 30), (Base(2), 20));                // 40 wood, 10 stone owned
            // The price fails as a whole: stone is 10 short, so the 30 wood is not taken either
            // and food, wood and stone stay at 10, 40 and 10.
            Assert.False(Level.PayPrice(price));
            Assert.Equal(new[] { "10", "40", "10" }, Counts(h).Take(3));
            // Wood needs 30 of 40 and drops out; stone needs 20 of 10 and leaves 20 - 10 = 10 as
            // the only entry.
            var lack = Level.LackingResources(price);
            Assert.Equal(10, Assert.Single(lack).Value);
            // The wood part alone can be paid: 40 - 30 leaves 10 wood.
            Assert.True(Level.PayPrice(LevelScenes.Res((Base(1), 30))));
            Assert.Equal("10", Count(h, "wood"));
        }

        [Fact]
        public void IncomeBonusesArePercentThenFlatAndOnlyOnPositiveIncome()
        {
            using var h = Playing();
            // Food gets a 15 percent and a flat 5 bonus, wood a flat 5 only.
            Level.AddBonusIncomeResourcePercent(Base(0), 15);
            Level.AddBonusIncomeResource(Base(0), 5);
            Level.AddBonusIncomeResource(Base(1), 5);
            // Wood's income of 0 shows the flat bonus is not given to an income that is not
            // positive; stone has no bonus at all.
            var income = LevelScenes.Res((Base(0), 30), (Base(1), 0), (Base(2), 10));
            var paid = Level.UseAllIncomeResourcesBonus(income);
            // Wood stays 0 despite its flat 5, and stone passes through at 10.
            Assert.Equal(new[] { 39, 0, 10 }, new[] { paid[Base(0)], paid[Base(1)], paid[Base(2)] });   // 30 * 115 / 100 + 5
            // The income passed in is not changed; the bonuses land in a new list.
            Assert.Equal(30, income[Base(0)]);
            // A null income gives an empty list, not an exception.
            Assert.Empty(Level.UseAllIncomeResourcesBonus(null));
        }

        [Fact]
        public void TheRoadSearchFindsTheRoadAndMarksWhatIsReachable()
        {
            using var h = Playing();
            var p = Roads.points;
            // GetPath returns the points from start to goal, both included; the road to 6 leaves
            // the straight run at 1 and passes 5.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Roads.GetPath(p[0], p[4]).Select(q => q.point_number));
            Assert.Equal(new[] { 0, 1, 5, 6 }, Roads.GetPath(p[0], p[6]).Select(q => q.point_number));
            // Point 5 lies on the road to 6, so the search reports it as the point that makes that
            // road dangerous.
            Assert.Equal(p[5], Roads.GetRoadDangerousPoint(p[0], p[6]));              // the stones
            // A new point at (9, 9), numbered after the last one and appended with nothing linking
            // it in, so no road reaches it and the path comes back empty.
            var cut = new Point(new Vector3(9, 9), p.Count, "", new GameObject("step"));
            p.Add(cut);
            Assert.Empty(Roads.GetPath(p[0], cut));

            Roads.MarkAllReachablePointFrom(p[0]);
            // The weights read as steps from point 0, 4 for point 4 and 2 for point 5, with -1 for
            // a point not reached; 6 lies beyond the danger at 5.
            Assert.Equal(new[] { 4, 2, -1, 4, -1 }, new[] { 4, 5, 6, 7, 8 }.Select(i => p[i].weight));  // danger stops the spread

            // Working the stones clears that danger: the spread now goes on to 6 at 3 steps, and
            // the road to 6 has no dangerous point.
            Work(h, "stones");
            Roads.MarkAllReachablePointFrom(p[0]);
            Assert.Equal(3, p[6].weight);
            Assert.Null(Roads.GetRoadDangerousPoint(p[0], p[6]));
        }

        [Fact]
        public void TheNearestFreeWorkerOfTheTypeTakesTheTask()
        {
            using var h = Playing();
            var farm = h.Get<CBuilding>("farm");
            h.Do("click farm");
            // The stage turning to upgrade means the build is done.
            Assert.True(h.Until(() => farm.CurrentStage.StageName == "upgrade"));
            // Only active plain workers, leaving out the hero and the inactive ones.
            var workers = CUnitController.Instance.GetWorkers().Where(w => !w.isInactive && w.hero_type == E_PEOPLE_TYPE.E_WORKER).ToList();
            // The one whose last road point is point 2 is the worker that built the farm.
            var atFarm = workers.Single(w => w.LastRoadPoint == Roads.points[2]);
            Assert.True(atFarm.IsFreeState());                                       // idling before going home
            // The quarry task goes to that worker, already out on the road, and not to the other
            // free worker, who is still at home.
            h.Do("click quarry");
            Assert.False(atFarm.IsFreeState());
            Assert.True(workers.Single(w => w != atFarm).IsFreeState());
        }

        [Fact]
        public void AWaitStartedAfterACharacterStopsRunsItsAction()
        {
            using var h = Playing();
            var hero = CUnitController.Instance.GetHero(E_PEOPLE_TYPE.E_HERO_BIG);
            hero.SetDanceState();                                                     // stops its moving
            var done = false;
            // AwaitWaitThenExec is non-public, so it is reached by reflection with a 0.5 second
            // wait and an action that sets done.
            typeof(CMovingCharacter).GetMethod("AwaitWaitThenExec", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(hero, new object[] { 0.5f, (System.Action)(() => done = true) });
            Assert.True(h.Until(() => done, 1));
        }

        [Fact]
        public void AnImagePivotedOnItsCornerKeepsItsPlace()
        {
            using var h = Playing();
            // The image's sprite gets a pivot of Vector2.zero, its bottom-left corner, and the
            // image is placed at (1, 1).
            var image = Build.SpriteObj("image", Build.Obj("corner").transform, "corner", new Vector3(1, 1));
            image.sprite = Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.zero);
            image.material = new Material { name = "hit_material" };
            image.gameObject.AddComponent<HitImage>();
            // Adding HitImage must leave the image at (1, 1), to within 0.01.
            Assert.True(Vector3.Distance(new Vector3(1, 1), image.transform.position) < 0.01f);
        }

        [Fact]
        public void ATaskNeedingTwoWorkersOfOneTypeWaitsForTwo()
        {
            using var h = Playing();
            var tree = h.Get<CResource>("tree");
            // Listing the first stage's first required worker a second time makes that stage need
            // two workers of one type.
            tree.Stages[0].RequiredWorkers.Add(tree.Stages[0].RequiredWorkers[0]);
            // The quarry takes one worker first, so the tree stage has a single worker to draw on.
            h.Do("click quarry", "click tree");
            Assert.Equal(1, CUnitController.Instance.GetWorkers().Count(w => w.hero_type == E_PEOPLE_TYPE.E_WORKER && w.IsFreeState())); // one is not two
            // Once the quarry worker is free again, both can go, and the tree reaches its second
            // stage within 15 seconds.
            Assert.True(h.Until(() => tree.CurrentStage == tree.Stages[1], 15));
        }

        [Fact]
        public void AResetStopsTheWorkUnderWay()
        {
            using var h = Playing();
            var farm = h.Get<CBuilding>("farm");
            h.Do("click farm");
            Assert.True(h.Until(() => farm.InteractionDisabled));                      // at work
            // The reset comes mid-work; 3 seconds on the farm is still at build, so the work under
            // way never finished it.
            farm.ResetObject();
            h.Do("wait 3");
            Assert.Equal("build", farm.CurrentStage.StageName);
        }

        [Fact]
        public void AStageSubObjectiveCountsOnlyItsStageAndUndoingShowsItsMarkerAgain()
        {
            using var h = Playing();
            Work(h, "tree");
            Work(h, "bridge");
            var sub = h.Get<CSubObjectiveStage>("bridge");
            Assert.True(sub.IsCompleted);
            // Completing the bridge's stage hides the marker spawned on it.
            Assert.False(h.Find("bridge/objective_marker(Clone)").activeSelf);
            Work(h, "farm");
            Assert.False(h.Get<CSubObjectiveStage>("farm").IsCompleted);              // "build" is not its "upgrade"

            // Undoing the bridge's sub-objective also leaves objective 0 not completed and shows
            // the marker again.
            sub.UndoComplete();
            Assert.False(sub.IsCompleted);
            Assert.True(h.Find("bridge/objective_marker(Clone)").activeSelf);
            Assert.False(CObjectivesController.Instance.GetObjectiveByIndex(0).IsCompleted);
        }

        [Fact]
        public void AResourceSubObjectiveCountsDownAndStaysDoneWhenTheResourceIsSpent()
        {
            using var h = Playing();
            // Row 2 is the food goal, index 1 in the objectives controller; its text counts down
            // the food still to gather.
            var row = h.Get<Text>("objectives/list/objective(Clone)[2]/Text");
            Assert.Equal("Gather food: 50", row.text);
            Level.AddResource(LevelScenes.Res((Base(0), 45)));
            // 50 - 45 = 5 still to gather.
            Assert.Equal("Gather food: 5", row.text);
            Level.AddResource(LevelScenes.Res((Base(0), 5)));
            // With all 50 gathered the count is dropped from the text.
            Assert.Equal("Gather food", row.text);
            // Spending 30 food afterwards does not undo the goal.
            Level.PayPrice(LevelScenes.Res((Base(0), 30)));
            Assert.True(CObjectivesController.Instance.GetObjectiveByIndex(1).IsCompleted);
        }

        [Fact]
        public void TimeGivenBackDelaysTheNextMedalLossButNeverRefillsTheBar()
        {
            using var h = Playing();
            var gold = h.Get<Image>("timer/medal_gold");
            h.Do("wait 60");
            // 30 seconds are given back at the 60 second mark; one second later the gold bar still
            // reads about half, so the bar is not refilled.
            CLevelTiming.Instance.ChangeCurrentTimer(-30);
            h.Do("wait 1");
            Assert.InRange(gold.fillAmount, 0.49f, 0.51f);
            Assert.Equal(-30, CLevelTiming.Instance.ExternalChangedTime);
            // The gold medal now lasts to 150 s: at 141 s it is still 3, and at 151 s it has
            // dropped to 2.
            h.Do("wait 80");
            Assert.Equal(3, CLevelTiming.Instance.Medal);
            h.Do("wait 10");
            Assert.Equal(2, CLevelTiming.Instance.Medal);
        }
    }
}
