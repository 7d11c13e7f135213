/*
 * Checks text lookup: the walkthrough built for a level with no strings, and the %key% templates
 * in GetText. Keys with no entry in the strings file come out as the key itself.
 */
using System;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TextTests
    {
        [Fact]
        public void WalkthroughShowsTextsParametersAndMissingKeys()
        {
            Engine.Fresh();
            var item = new WalkthroughItem();
            item.LevelNumber = 999;
            item.WalkthroughStepsCount = 1;
            item.LevelObjectives = new ObjectivesDictionary { { "no_such_goal", 0 }, { "Level", 3 } };
            var lines = item.GetWalkthroughText().Split(Environment.NewLine);

            Assert.Equal(string.Format(Engine.Text("Level"), 999), lines[0]);
            Assert.Equal(Engine.Text("Goals"), lines[2]);
            // An objective key with no string is shown as it is, after the " - " prefix.
            Assert.Equal(" - no_such_goal", lines[3]);
            Assert.Equal(" - " + string.Format(Engine.Text("Level"), 3), lines[4]);
            // The comment and step keys for level 999 have no strings, so they appear raw with the
            // level number filled in.
            Assert.Equal("walkthrough_comment_999", lines[6]);
            Assert.Equal("1) walkthrough_step_999_1", lines[7]);
        }

        [Fact]
        public void TemplatesReplaceEachPercentKey()
        {
            Engine.Fresh();
            var texts = GameController.Instance.GetTextReplaceController();
            Assert.Equal(Engine.Text("Goals") + ": no_such_key", texts.GetText("%Goals%: %no_such_key%"));
            // A sprite name (CUIinventory's tooltip) has no template and stays as it is.
            Assert.Equal("food_res", texts.GetText("food_res"));
        }
    }
}
