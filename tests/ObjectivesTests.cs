/*
 * Checks objective bookkeeping on a small level built in code. BuildLevel resets the engine, then
 * creates a config with two objectives, a level canvas whose CLevelController is disabled, an
 * objectives controller with a row prefab, and four manual sub-objectives. Each test completes or
 * undoes sub-objectives and then reads three things: the objective state, the row toggles with
 * their label text, and a counter that EndLevelEvent increments. Because every test calls
 * BuildLevel first, no objective state carries over from another test.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Play;

namespace Tests
{
    /// <summary>
    /// The objectives rules on a bare level: a CLevelConfig with two objectives, the controller,
    /// manual sub-objectives, and a CLevelController (kept from starting) whose EndLevelEvent shows
    /// that SetLevelComplete ran.
    /// </summary>
    public class ObjectivesTests
    {
        /// <summary>
        /// Assigned inside the Build lambda and read again after Build returns, so the
        /// EndLevelEvent listener can be attached outside it.
        /// </summary>
        private CLevelConfig _config;
        /// <summary>
        /// Position i holds the sub-objective built for index i of { 0, 0, 1, 5 }. Subs 0 and 1
        /// belong to objective 0, sub 2 to objective 1, and sub 3 to index 5, which no objective
        /// has.
        /// </summary>
        private readonly List<CSubObjectiveManual> _subs = new List<CSubObjectiveManual>();
        /// <summary>
        /// Filled in the child order of the objectives object after the first frame. RowText(0)
        /// assumes row 0 shows objective 0.
        /// </summary>
        private readonly List<Toggle> _rows = new List<Toggle>();
        /// <summary>
        /// Counts EndLevelEvent invocations. The tests expect it to stay at 0 until every objective
        /// is done, and then to reach exactly 1.
        /// </summary>
        private int _levelCompleted;

        /// <summary>Objective 0 has two sub-objectives, objective 1 one; index 5 is unknown.</summary>
        private void BuildLevel()
        {
            Engine.Fresh();
            EngineHost.Build(() =>
            {
                _config = new GameObject("config").AddComponent<CLevelConfig>();
                _config.timing = new LevelTimingData();
                _config.skills = new List<CLevelConfig.Skill>();
                _config.StartLevelEvent = new UnityEvent();
                _config.EndLevelEvent = new UnityEvent();
                _config.objectives = new List<CObjective>
                {
                    new CObjective { TextKey = "obj_a" }, new CObjective { TextKey = "obj_b" }
                };

                var level = new GameObject("LevelCanvas", typeof(RectTransform));
                level.AddComponent<Canvas>();
                // level_bar must exist before the next line, which finds it by name to parent the
                // Text under it.
                new GameObject("level_bar").transform.SetParent(level.transform);
                new GameObject("Text").AddComponent<Text>().transform.SetParent(level.transform.Find("level_bar"));
                new GameObject("in_game_menu").transform.SetParent(level.transform);
                new GameObject("scroll_panel").transform.SetParent(level.transform);
                new GameObject("result").AddComponent<CLevelResult>().transform.SetParent(level.transform);
                var bubble = level.AddComponent<CBubble>();
                bubble.enabled = false;
                // Build.Set writes the named field directly; here it points the bubble's field at
                // the canvas transform itself.
                Build.Set(bubble, "bubbleRectTransform", level.transform);
                var levelController = level.AddComponent<CLevelController>();
                levelController.enabled = false;
                levelController.DefaultDangerousObjectArrowPrefab = EngineHost.CreatePrefab("arrow");
                // Five sprites in a fixed order, each named after its resource with a "_res"
                // suffix.
                levelController.BaseResources = new[] { "food", "wood", "stone", "gold", "mana" }
                    .Select(n => Build.Sprite(n + "_res")).ToArray();
                level.AddComponent<CSkillController>().enabled = false;
                level.AddComponent<CLevelTiming>();

                var row = EngineHost.CreatePrefab("objective_row").AddComponent<Toggle>();
                // RowText returns the first Text under a row, so this Label is what the assertions
                // read.
                new GameObject("Label").AddComponent<Text>().transform.SetParent(row.transform);
                var objectives = new GameObject("objectives").AddComponent<CObjectivesController>();
                Build.Set(objectives, "_objectiveRowPrefab", row);
                Build.Set(objectives, "_objectivesParent", objectives.transform);

                // Index 5 matches neither objective in the two-item list. It lets the tests check
                // that GetObjectiveByIndex(5) is null and that completing this sub-objective does
                // not count toward the level.
                foreach (var index in new[] { 0, 0, 1, 5 })
                {
                    var sub = new GameObject("sub").AddComponent<CSubObjectiveManual>();
                    sub.ObjectiveIndex = index;
                    _subs.Add(sub);
                }
            });
            // Read after Build, once the component exists; disabling it stops its Update during
            // the frames that follow.
            CLevelTiming.Instance.enabled = false;
            _config.EndLevelEvent.AddListener(() => _levelCompleted++);
            // The rows are only collected after this frame, so they must already be under
            // "objectives" once it has run.
            EngineHost.Frame();
            foreach (Transform row in GameObject.Find("objectives").transform)
                _rows.Add(row.GetComponent<Toggle>());
        }

        private string RowText(int i) => _rows[i].GetComponentInChildren<Text>().text;

        [Fact]
        public void ObjectiveIsDoneWhenAllItsSubObjectivesAre()
        {
            BuildLevel();
            var objective = CObjectivesController.Instance.GetObjectiveByIndex(0);
            Assert.Null(CObjectivesController.Instance.GetObjectiveByIndex(5));
            // The label is the text key followed by the number of unfinished sub-objectives.
            // Objective 0 starts at 2, drops to 1 after one completion, and loses the count once
            // both are done.
            Assert.Equal("obj_a: 2", RowText(0));

            _subs[0].CompleteSubObjective();
            Assert.False(objective.IsCompleted);
            Assert.Equal("obj_a: 1", RowText(0));

            _subs[1].CompleteSubObjective();
            Assert.True(objective.IsCompleted);
            Assert.True(_rows[0].isOn);
            Assert.Equal("obj_a", RowText(0));
            // Objective 1 is still open, so completing objective 0 alone must not end the level.
            Assert.Equal(0, _levelCompleted);
        }

        [Fact]
        public void UndoingASubObjectiveRevertsItsObjective()
        {
            BuildLevel();
            _subs[0].CompleteSubObjective();
            _subs[1].CompleteSubObjective();

            // Undoing one of two completed sub-objectives turns the toggle back off and brings the
            // count back to 1.
            _subs[1].UndoComplete();
            Assert.False(CObjectivesController.Instance.GetObjectiveByIndex(0).IsCompleted);
            Assert.False(_rows[0].isOn);
            Assert.Equal("obj_a: 1", RowText(0));

            _subs[1].CompleteSubObjective();
            Assert.True(_rows[0].isOn);
        }

        [Fact]
        public void AllObjectivesDoneCompletesTheLevelOnce()
        {
            BuildLevel();
            _subs[0].CompleteSubObjective();
            _subs[1].CompleteSubObjective();
            // Sub 3 carries index 5; completing it leaves the counter at 0.
            _subs[3].CompleteSubObjective();
            Assert.Equal(0, _levelCompleted);

            // Sub 2 finishes objective 1, so both objectives are done and the level ends once.
            _subs[2].CompleteSubObjective();
            Assert.Equal(1, _levelCompleted);

            // Undoing and redoing the last sub-objective must not fire EndLevelEvent a second
            // time.
            _subs[2].UndoComplete();
            _subs[2].CompleteSubObjective();
            Assert.Equal(1, _levelCompleted);
        }
    }
}
