/*
 * Holds one level's inspector-set settings: medal times, per-resource upgrade counts, starting
 * resources, objectives, skills, music, dialog data and start/end events. Awake publishes the
 * component through the static Instance. LevelTimings scales the medal times by the current
 * profile difficulty. Get and SetUpgradeCountByType map the upgrade enum onto the count fields,
 * and the getter adds offsets that the setter does not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{

    [Serializable]
    public class LevelTimingData
    {
        public float goldTime = 200f;
        public float silverTime = 80f;
        public float bronzeTime = 50f;
    }

    public class CLevelConfig : MonoBehaviour
    {
        [Header("Timing")]
        public LevelTimingData timing;
        /// <summary>
        /// Returns bronze, silver, gold in that order as a new array on each read. On EASY every
        /// time is multiplied by 1.1, so the defaults 50/80/200 become 55/88/220. Reading it needs
        /// GameController.Instance.
        /// </summary>
        public float[] LevelTimings 
        { 
            get {
                var coeff = GameController.Instance.GetProfileManager().CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY ? 1.1f : 1f;
                float[] result = { timing.bronzeTime * coeff, timing.silverTime * coeff, timing.goldTime * coeff };
                return result;
            }
        }

        [Header("Upgrade")]
        public int food_upgrade_count;
        public int stone_upgrade_count;
        public int wood_upgrade_count;
        public int gold_upgrade_count;
        public int mana_upgrade_count;

        [Header("Resource")]
        public ResourceList start_resorce;

        [Header("Objectives")]
        public List<CObjective> objectives;  

        [Header("Skills")]
        public List<Skill> skills;

        [Header("MUSIC")]
        public LEVEL_MUSIC_TYPE music;
        public LEVEL_AMBIENT_TYPE ambient;

        [Header("Dialog")]
        public Sprite[] DialogSprites;
        public string dialog_key;

        [Header("Worker count")]
        public int max_worker_count = 2;

        public bool dialog_left_first = true;

        [Header("Start Level")]
        public UnityEvent StartLevelEvent;

        [Header("End Level")]
        public UnityEvent EndLevelEvent;

        /// <summary>
        /// The last component to run Awake wins. It is null before any Awake runs.
        /// </summary>
        public static CLevelConfig Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Resource types return the stored count plus one, so a stored 0 reads as 1. The worker
        /// type returns max_worker_count minus one, so the default 2 reads as 1. Any other type
        /// returns 0.
        /// </summary>
        public int GetUpgradeCountByType(E_UPGRADE_TYPE type)
        {
            switch (type)
            {
                case E_UPGRADE_TYPE.E_FOOD_UPGRADE: return food_upgrade_count + 1;
                case E_UPGRADE_TYPE.E_STONE_UPGRADE: return stone_upgrade_count + 1;
                case E_UPGRADE_TYPE.E_WOOD_UPGRADE: return wood_upgrade_count + 1;
                case E_UPGRADE_TYPE.E_GOLD_UPGRADE: return gold_upgrade_count + 1;
                case E_UPGRADE_TYPE.E_MANA_UPGRADE: return mana_upgrade_count + 1;
                case E_UPGRADE_TYPE.E_WORKER_UPGRADE: return max_worker_count - 1;
            }

            return 0;
        }

        /// <summary>
        /// Stores the raw value with no offset, so Set(type, Get(type)) raises a resource count by
        /// one. The worker type and any unlisted type are ignored.
        /// </summary>
        public void SetUpgradeCountByType(E_UPGRADE_TYPE type, int value)
        {
            switch (type)
            {
                case E_UPGRADE_TYPE.E_FOOD_UPGRADE: food_upgrade_count = value; return;
                case E_UPGRADE_TYPE.E_STONE_UPGRADE: stone_upgrade_count = value; return;
                case E_UPGRADE_TYPE.E_WOOD_UPGRADE: wood_upgrade_count = value; return;
                case E_UPGRADE_TYPE.E_GOLD_UPGRADE: gold_upgrade_count = value; return;
                case E_UPGRADE_TYPE.E_MANA_UPGRADE: mana_upgrade_count = value; return;
            }
        }

        [Serializable]
        public class Skill
        {
            public E_SKILL_TYPE skill;
            public int needTime = 40;

            /// <summary>
            /// The parameterless constructor keeps the field default needTime of 40.
            /// </summary>
            public Skill() { }

            public Skill(E_SKILL_TYPE _skill, int _needTime)
            {
                skill = _skill;
                needTime = _needTime;
            }
        }
    }

}
