/*
 * Serializable stage data. A Stage bundles its price, income, required workers, work time and
 * interaction, and CObjectConfig keeps a stage list selected by a 1-based current_stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace game { 

    [Serializable]
    public class Stage
    {
        public string StageName;
        [UnityEngine.Header("Price & Income")]
        public StagePrice Price;
        public StageIncom Incom;
        [UnityEngine.Header("Workers")]
        public List<RequiredWorker> RequiredWorkers;
        public float WorkTime;
        [UnityEngine.Header("Interaction")]
        public Interaction interaction;
    }

    [Serializable]
    public class CObjectConfig
    {
        public UnityEvent DefaultInteraction;
        public int current_stage;
        public List<Stage> stages;

        public CObjectConfig()
        {
            // Starts at 1, pointing at the single default stage. A value of 0, or anything past
            // the count, means there is no current stage.
            current_stage = 1;
            stages = new List<Stage>() {
                new Stage()
            };
        }

        public Stage GetStageByName(string _name)
        {
            return stages.Find(stage => stage.StageName == _name);
        }

        public void SetStageByName(string _name)
        {
            var index = stages.FindIndex(stage => stage.StageName == _name);
            if(index >= 0)
            {
                // Stored 1-based. An unknown name leaves current_stage unchanged.
                current_stage = index + 1;
            }
        }

        public Stage GetCurrentStage()
        {
            // Example: current_stage 2 returns stages[1], and current_stage 0 returns null.
            return (current_stage > 0 && current_stage <= stages.Count) ? stages[current_stage - 1] : null;
        }

    }


    /// <summary>
    /// Float-carrying UnityEvent, made serializable so it can be set up in the inspector.
    /// </summary>
    [Serializable]
    public class UnityEventFloat : UnityEvent<float>
    {

    }

}
