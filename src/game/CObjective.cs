using System;
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// One goal of a level, set in CLevelConfig.objectives; the sub-objectives of the scene with
    /// its index register with it at the level's start.
    /// </summary>
    [Serializable]
    public class CObjective
    {
        public string TextKey;

        [NonSerialized] private List<CSubObjective> _subObjectives = new List<CSubObjective>();
        [NonSerialized] private Action<CObjective> _onChange;

        public bool IsCompleted { get; private set; }

        /// <summary>
        /// What is left to do: the counters of the sub-objectives not completed yet, at least one
        /// each, since one that completed and was undone keeps its counter at 0.
        /// </summary>
        public int RemainingCount
        {
            get
            {
                var count = 0;
                foreach (var subObjective in _subObjectives)
                {
                    if (!subObjective.IsCompleted)
                        count += Math.Max(subObjective.DecrementCounter, 1);
                }
                return count;
            }
        }

        public void Init(Action<CObjective> onChange)
        {
            _subObjectives = new List<CSubObjective>();
            _onChange = onChange;
            IsCompleted = false;
        }

        public void AddSubObjectives(List<CSubObjective> subObjectives)
        {
            foreach (var subObjective in subObjectives)
            {
                _subObjectives.Add(subObjective);
                subObjective.OnChangeCount.AddListener(Refresh);
                subObjective.OnSubObjectiveComplete.AddListener(Refresh);
            }
            Refresh();
        }

        /// <summary>
        /// An objective with no sub-objectives is never completed.
        /// </summary>
        private void Refresh()
        {
            IsCompleted |= _subObjectives.Count > 0 && _subObjectives.TrueForAll(s => s.IsCompleted);
            _onChange?.Invoke(this);
        }

        public void RevertCompletion()
        {
            IsCompleted = false;
            _onChange?.Invoke(this);
        }
    }
}
