/*
 * Drives the mahjong level through a PlayHarness with scripted commands such as click, wait and
 * show. It then checks chip state against rules recomputed here from chip names, layers and
 * collider bounds. Loaded and Started build the harness from the main menu and set the profile
 * difficulty before switching scene; Started also closes the start panel and dialog so the board
 * can be played. Chips and FreePair query the live scene on every call, so tests re-query after
 * each click instead of keeping a list. One test swaps a static layout array by reflection and
 * puts the original rows back in a finally block, because that static array stays in place for
 * later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game;
using Majong;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The mahjong game (Level_101 as play/ builds it) and the rules it rests on.</summary>
    public class MajongTests
    {
        /// <summary>
        /// A property rather than a cached field, so each use goes back to GameController.Instance.
        /// </summary>
        private static CProfileManager Profile => GameController.Instance.GetProfileManager();

        /// <summary>A mini-game's scene loaded directly for a profile of this difficulty, its start panel open.</summary>
        internal static PlayHarness Loaded(string scene, DIFFICULTY_NAMES difficulty)
        {
            var h = new PlayHarness("MainMenuScene");
            // Set before the scene command, so the difficulty is already in the profile when the
            // scene is switched to.
            Profile.CurrentProfileDifficulty = difficulty;
            h.Do("scene " + scene);
            return h;
        }

        /// <summary>Level_101 with its start panel and dialog closed.</summary>
        private static PlayHarness Started(DIFFICULTY_NAMES difficulty = DIFFICULTY_NAMES.NORMAL)
        {
            var h = Loaded("Level_101", difficulty);
            h.Do("click start_panel/close", "click dialog/next");
            return h;
        }

        /// <summary>
        /// Leaves out chips already completed, so the list is the board still to clear; the main
        /// test expects its count to drop by exactly two per matched pair.
        /// </summary>
        private static List<MajongChip> Chips() =>
            UnityEngine.Object.FindObjectsOfType<MajongChip>().Where(c => !c.IsCompleted).ToList();

        /// <summary>
        /// Builds the path that the harness's click and show commands take, e.g. Layer_0/Chip_1_1
        /// for a chip whose parent object is named Layer_0.
        /// </summary>
        private static string PathOf(MajongChip chip) => chip.transform.parent.name + "/" + chip.name;

        /// <summary>
        /// Groups active chips by type and takes the first two of the first type with at least two
        /// active. Returns null when no type has two, which the tests read as a board with no free
        /// pair.
        /// </summary>
        private static MajongChip[] FreePair() =>
            Chips().Where(c => c.IsActive).GroupBy(c => c.Type).Where(g => g.Count() > 1).Select(g => g.Take(2).ToArray()).FirstOrDefault();

        /// <summary>
        /// The rule from places alone: no chip of a higher layer overlaps it, and it has no grid
        /// neighbours on both sides of a row or of a column (names are Chip_row_column).
        /// </summary>
        private static bool FreeByPlace(MajongChip chip, List<MajongChip> remaining)
        {
            // Cell reads part 1 (row) or part 2 (column) of a name such as Chip_1_3, giving row 1
            // and column 3; a name of another shape makes Parse or the index throw.
            int Cell(MajongChip c, int part) => int.Parse(c.name.Split('_')[part]);
            // Near asks whether a remaining chip of the same layer sits at the given row and
            // column offset from this chip.
            bool Near(int rows, int columns) => remaining.Any(o => o.Layer == chip.Layer
                && Cell(o, 1) == Cell(chip, 1) + rows && Cell(o, 2) == Cell(chip, 2) + columns);
            Bounds a = chip.GetComponent<Collider2D>().bounds;
            // Two boxes overlap when the centre distance on each axis is under half their summed
            // sizes, written doubled to avoid dividing. With widths 1 and 1, centres 0.9 apart
            // overlap (1.8 < 2), but centres 1.0 apart only touch (2 is not < 2) and do not count.
            var above = remaining.Select(o => (o.Layer, b: o.GetComponent<Collider2D>().bounds)).Any(o => o.Layer > chip.Layer
                && Math.Abs(a.center.x - o.b.center.x) * 2 < a.size.x + o.b.size.x && Math.Abs(a.center.y - o.b.center.y) * 2 < a.size.y + o.b.size.y);
            // Free unless covered, or flanked both left and right, or flanked both above and
            // below. A chip with one row neighbour and one column neighbour is still free.
            return !above && !(Near(0, -1) && Near(0, 1)) && !(Near(-1, 0) && Near(1, 0));
        }

        /// <summary>
        /// Snapshot of every remaining chip's position and type; the shuffle test compares two
        /// snapshots entry by entry, so any moved type shows up.
        /// </summary>
        private static Dictionary<MajongChip, (Vector3, int)> PlacesAndTypes() => Chips().ToDictionary(c => c, c => (c.transform.position, c.Type));

        [Fact]
        public void AMahjongGameFromTheMapIsClearedPairByPairAndSavesTheMedal()
        {
            // A medal on level 1 is what opens Level_101 on the map.
            using var h = MapTests.Map(false, "MapScene", (1, 1));
            h.Do("click Level_101", "wait 2", "key Return");
            Assert.True(h.WaitScene("Level_101"));
            Assert.Equal("Level 101", h.Get<Text>("start_panel/title").text);
            h.Do("click start_panel/close", "click dialog/next");
            var timer = h.Get<MajongTimer>("MajongCanvas");

            h.Do("click Layer_0/Chip_1_1", "wait 0.1");             // under an upper chip: it flashes
            Assert.Contains("Chip_1_1/selection (-1.35, 0.65, 0) sprite=chip_selection color=(1, 0.29, 0.29)", h.Do("show Layer_0/Chip_1_1/selection"));
            var first = Chips().First(c => c.IsActive);
            var other = Chips().First(c => c.IsActive && c.Type != first.Type);
            h.Do("click " + PathOf(first));
            Assert.Equal(0.4f, first.SelectionImage.color.a, 3);                      // fading in over 0.05 s
            h.Do("wait 0.1", "click " + PathOf(other), "wait 0.1");
            // Selecting a chip of another type moves the selection: the first fades to alpha 0
            // while the second is fully shown.
            Assert.Equal((0f, 1f), (first.SelectionImage.color.a, other.SelectionImage.color.a));
            // While layer 1 still has chips, its chips are white and layer 0 chips carry the tint;
            // the loop below checks they all turn white once layer 1 is empty.
            Assert.All(Chips(), c => Assert.Equal(c.Layer == 1 ? Color.white : new Color(170 / 255f, 170 / 255f, 130 / 255f), c.ChipImage.color));

            // Clears the board one pair at a time. Before each move it checks that every chip's
            // IsActive matches the rule recomputed from places, and that some free pair still
            // exists.
            while (Chips().Count > 0)
            {
                Assert.All(Chips(), c => Assert.Equal(FreeByPlace(c, Chips()), c.IsActive));
                var pair = FreePair();
                var count = Chips().Count;
                Assert.NotNull(pair);
                h.Do("click " + PathOf(pair[0]), "click " + PathOf(pair[1]));
                // Exactly two chips leave per matched pair.
                Assert.Equal(2, count - Chips().Count);
                if (Chips().All(c => c.Layer == 0))                 // the upper layer is empty: the lower one is lit
                    Assert.All(Chips(), c => Assert.Equal(Color.white, c.ChipImage.color));
            }
            h.Do("wait 1.1");
            // The panel shows whole seconds, so FullTime is truncated the same way; the format
            // assumes under a minute, e.g. 42.7 s gives Time: 0:42.
            var seconds = (int)timer.FullTime;
            Assert.Equal($"Time: 0:{seconds:00}", h.Get<Text>("level_result/time").text);
            // A fast clear keeps all three medals on the timer and in the saved profile, and the
            // map shows the third medal after returning.
            Assert.Equal(3, timer.Medal);
            Assert.Equal(3, Profile.GetLevelMedal(101));
            h.Do("click continue_button", "key Return");
            Assert.True(h.WaitScene("MapScene"));
            Assert.True(h.Find("Level_101/medal_3").activeSelf);
        }

        /// <summary>
        /// Any single side except ABOVE leaves the chip free, while ABOVE alone blocks it. Opposite
        /// sides (LEFT with RIGHT, TOP with BOTTOM) block, but a row side paired with a column side
        /// does not.
        /// </summary>
        [Theory]
        [InlineData(SIDE.LEFT, SIDE.RIGHT, true, false)]
        [InlineData(SIDE.TOP, SIDE.BOTTOM, true, false)]
        [InlineData(SIDE.LEFT, SIDE.BOTTOM, true, true)]
        [InlineData(SIDE.ABOVE, SIDE.TOP, false, false)]
        public void RuleAChipIsFreeWithNothingOnItAndAtMostOneNeighbourInARowAndInAColumn(SIDE first, SIDE second, bool freeWithFirst, bool freeWithBoth)
        {
            using var h = new PlayHarness("MainMenuScene");
            MajongChip Chip(string name, float x)
            {
                // Three bare chips with colliders, placed side by side; their neighbours are
                // declared with AddNearChip rather than derived from positions.
                var image = Build.SpriteObj(name, null, "chip_1", new Vector3(x, 0, 0));
                image.gameObject.AddComponent<BoxCollider2D>();
                return image.gameObject.AddComponent<MajongChip>();
            }
            var chip = Chip("chip", 0);
            var near = new[] { Chip("first", 5), Chip("second", 10) };
            h.Do("wait 0.1");
            chip.AddNearChip(near[0], first);
            Assert.Equal(freeWithFirst, chip.IsActive);
            chip.AddNearChip(near[1], second);
            Assert.Equal(freeWithBoth, chip.IsActive);
            near[0].SetCompleted();                                  // the neighbour taken away frees it
            Assert.True(chip.IsActive);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RuleWithNoFreePairTheBoardReshufflesKeepingPlacesAndTypesAndLeavesAFreePair(bool afterARemovedPair)
        {
            using var h = Started();
            // The two upper chips of row 1 go: that frees the two others and no lower chip.
            var removed = afterARemovedPair ? new[] { h.Get<MajongChip>("Layer_1/Chip_1_1"), h.Get<MajongChip>("Layer_1/Chip_1_3") } : new MajongChip[0];
            var rest = Chips().Except(removed).ToList();
            var free = rest.Where(c => FreeByPlace(c, rest)).ToList();
            var blocked = rest.Except(free).ToList();
            // The type plan gives each free chip a twin among the blocked ones, so it needs at
            // least as many blocked chips as free ones.
            Assert.True(blocked.Count >= free.Count);
            // Each free chip gets a type of its own, its twin among the blocked ones: no free pair.
            void Give(MajongChip chip, int type) => chip.ChangeTypeS(Build.Sprite("chip_" + type));
            // The removed pair both get type 1, which no other chip gets, so clicking them is a
            // valid match.
            Array.ForEach(removed, c => Give(c, 1));
            for (var i = 0; i < blocked.Count; i++)
            {
                // With 3 free and 7 blocked chips, blocked 0 to 2 get types 2, 3 and 4 to match
                // free 0 to 2. Blocked 3 to 6 get 5, 5, 6 and 6, pairing only among themselves.
                Give(blocked[i], i < free.Count ? i + 2 : free.Count + 2 + (i - free.Count) / 2);
                if (i < free.Count)
                    Give(free[i], i + 2);
            }
            h.Do("wait 0.5");
            // Taken after the retyping, so the check compares against the planned types.
            var before = rest.ToDictionary(c => c, c => (c.transform.position, c.Type));

            // Either the button or the removed pair's match prompts the check. In the second case,
            // no free pair is left, and the game is expected to reshuffle by itself.
            h.Do(afterARemovedPair ? "click " + PathOf(removed[0]) : "click ShuffleButton");
            if (afterARemovedPair)
                h.Do("click " + PathOf(removed[1]));
            Assert.NotNull(FreePair());
            // Positions stay put and the multiset of types is unchanged; only which chip holds
            // which type may differ.
            Assert.All(rest, c => Assert.Equal(before[c].position, c.transform.position));
            Assert.Equal(before.Values.Select(v => v.Type).OrderBy(t => t), rest.Select(c => c.Type).OrderBy(t => t));
        }

        [Fact]
        public void ALoneFreeChipMovesToAnEmptyBottomCellWhereItPairsWithTheChipItCovered()
        {
            // A layout whose upper chip lies on one lower chip only, beside a free pair.
            var layers = (string[][])typeof(MiniGameScenes).GetField("MajongLayers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Keeps the shipped row arrays. The test replaces layers[0] and layers[1] rather than
            // editing them, so a shallow copy is enough to restore them.
            var shipped = layers.ToArray();
            (layers[0], layers[1]) = (new[] { ".91.1." }, new[] { "9....." });
            try
            {
                using var h = Started();
                var upper = h.Get<MajongChip>("Layer_1/Chip_0_0");
                h.Do("click Layer_0/Chip_0_2", "click Layer_0/Chip_0_4", "wait 2");   // then only the upper chip is free
                Assert.False(upper.gameObject.activeSelf);                           // it fell away
                var pair = new[] { h.Get<MajongChip>("Layer_0/Chip_0_1"), h.Get<MajongChip>("Layer_0/Chip_0_0") };
                Assert.All(pair, c => Assert.Equal((9, Color.white, true), (c.Type, c.ChipImage.color, c.IsActive)));
                // The fallen chip reappears at the empty cell Chip_0_0 of layer 0 as a type-9
                // chip.
                Assert.Contains("Chip_0_0 (-2.25, 0, 0) sprite=chip_9\n", h.Do("show Layer_0/Chip_0_0"));
                h.Do("click Layer_0/Chip_0_1", "click Layer_0/Chip_0_0", "wait 1.1");
                Assert.True(h.Find("level_result").activeSelf);
            }
            finally
            {
                // Restores the shipped rows even when an assertion failed, since the static array
                // is shared with every later test.
                shipped.CopyTo(layers, 0);
            }
        }

        [Fact]
        public void TheShuffleButtonWorksAtMostOnceASecond()
        {
            using var h = Started();
            var start = PlacesAndTypes();
            // The first click reshuffles, a second click right after changes nothing, and after a
            // one-second wait the button works again.
            h.Do("click ShuffleButton");
            var shuffled = PlacesAndTypes();
            Assert.NotEqual(start, shuffled);
            h.Do("click ShuffleButton");
            Assert.Equal(shuffled, PlacesAndTypes());
            h.Do("wait 1", "click ShuffleButton");
            Assert.NotEqual(shuffled, PlacesAndTypes());
        }

        /// <summary>
        /// On normal, 30 s leaves 3 medals with the bar at 0.75, 70 s leaves 2 at 0.375, and 101 s
        /// leaves none; easy keeps 3 and a full fill value with its bar hidden.
        /// </summary>
        [Theory]
        [InlineData(DIFFICULTY_NAMES.NORMAL, 30, 3, 0.75f)]
        [InlineData(DIFFICULTY_NAMES.NORMAL, 70, 2, 0.375f)]
        [InlineData(DIFFICULTY_NAMES.NORMAL, 101, 0, 0)]
        [InlineData(DIFFICULTY_NAMES.EASY, 101, 3, 1)]
        public void RuleTheMedalBarLosesAMedalEachTierExceptOnEasy(DIFFICULTY_NAMES difficulty, int seconds, int medal, float fill)
        {
            using var h = Started(difficulty);
            h.Do("wait " + seconds);
            var timer = h.Get<MajongTimer>("MajongCanvas");
            Assert.Equal(medal, timer.Medal);
            Assert.Equal(difficulty != DIFFICULTY_NAMES.EASY, h.Find("TimerBar").activeSelf);
            Assert.Equal(fill, timer.TimerImage.fillAmount, 0.01f);
            // Each of the three stars is opaque while its medal is kept and transparent once that
            // medal is lost.
            for (var i = 0; i < 3; i++)
                Assert.Equal(i < medal ? 1 : 0, timer.Stars[i].GetComponent<Image>().color.a);
        }
    }
}
