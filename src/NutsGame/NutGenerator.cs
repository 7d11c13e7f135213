/*
 * Spawns at most one nut at a time under its own transform, picks bad, good or common with one
 * random roll, and moves it through its stages with a coroutine. Init must be called before
 * GenerateNut, which returns null until then or while a nut is still present. The nut's caught and
 * crushed events clear the slot so the next call can spawn again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace NutsGame
{
    public class NutGenerator : MonoBehaviour{
        public struct NutGeneratorConfig{
            public Nut CommonNut;
            public Nut GoodNut;
            public Nut BadNut;
            public float BadNutChancePercent;
            public float GoodNutChancePercent;
            public float RipeTime;
        }

        public bool IsHaveNut => _currentNut != null;

        private NutGeneratorConfig _config;
        private Nut _currentNut;

        public void Init(NutGeneratorConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Changes only this generator's copy of the config, so it affects nuts spawned afterwards.
        /// A ripening coroutine already running keeps the time it was started with.
        /// </summary>
        public void AccelerateRipeTime(float deltaTime){
            _config.RipeTime -= deltaTime;
        }

        public Nut GenerateNut()
        {
            if (_config.Equals(default(NutGeneratorConfig)))
            {
                Debug.LogError("NutGenerator was not initialized!");
                return null;
            }

            if (IsHaveNut)
            {
                return null;
            }
            
            float rnd = UnityEngine.Random.Range(0f, 1f);
            // Bad takes the low end of the roll and good the high end: with both chances at 0.13,
            // a roll up to 0.13 is bad, 0.87 or more is good, and the rest is common.
            if (rnd <= _config.BadNutChancePercent)
            {
                _currentNut = Instantiate(_config.BadNut, transform);
            }
            else if (_config.GoodNutChancePercent >= 1 - rnd)
            {
                _currentNut = Instantiate(_config.GoodNut, transform);
            }
            else
            {
                _currentNut = Instantiate(_config.CommonNut, transform);
            }

            _currentNut.OnNutCaughtEvent.AddListener((n) => { _currentNut = null; });
            _currentNut.OnNutCrushedEvent.AddListener((n) => { _currentNut = null; });

            StartCoroutine(RipeCoroutine(_config.RipeTime));

            return _currentNut;
        }

        IEnumerator RipeCoroutine(float ripeTime){

            int nutStagesCount = Enum.GetValues(typeof(Nut.Stages)).Length - 1;
            // The ripe time is split evenly across the steps from the first stage to the last.
            // Each frame adds its time, and once the total exceeds one interval the nut steps
            // forward and the count restarts.
            float nutStageInterval = ripeTime / nutStagesCount;
            float timePassed = 0f;

            while ((int)_currentNut.CurrentStage < nutStagesCount){
                timePassed += Time.deltaTime;
                if (timePassed > nutStageInterval){
                    _currentNut.NextStage();
                    timePassed = 0f;
                }

                yield return null;
            }
        }
    }
}
