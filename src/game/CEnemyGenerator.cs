/*
 * Spawns one enemy at a time along a waypoint path taken from its Graph. It waits FirstDelay once
 * and then cooldownTime between spawns, with a timebar showing the wait. When an enemy is defeated
 * the countdown restarts, and when the spawn budget is used up the generator stops and raises
 * OnNoEnemiesLeft. StartGenerator and StopGenerator let other code pause spawning.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [RequireComponent(typeof(Graph))]
    public class CEnemyGenerator : MonoBehaviour
    {
        public CEnemy enemyPrefrab;

        public UnityEvent OnNoEnemiesLeft = new UnityEvent();
        public UnityEvent OnEnemyGenerated = new UnityEvent();

        /// <summary>
        /// Spawn budget; a negative value means unlimited, since only positive values are
        /// decremented. Example: 3 allows three spawns, and defeating the third ends the generator;
        /// 0 ends it after the first defeat.
        /// </summary>
        [SerializeField] private int maxEnemiesCount = -1;
        [SerializeField] private float cooldownTime = 20;
        public float FirstDelay;

        public readonly System.Collections.Generic.List<Point> Waypoints = new System.Collections.Generic.List<Point>();
        private Graph _graph;

        private Coroutine _enemyGeneration;
        private CEnemy _currentEnemy;
        private CTimeBar _timeBar;

        private void Start()
        {
            _timeBar = GetComponentInChildren<CTimeBar>(true);
            
            _graph = GetComponent<Graph>();
            _graph.points.ForEach(point => Waypoints.Add(
                CWaypoints.Instance.GetNearPoint(_graph.transform.TransformPoint(point.point))));

            StartGenerator();
        }

        public void CreateEnemy()
        {
            // Only one enemy can be alive, so calls made while one exists do nothing.
            if (_currentEnemy == null)
            {
                var enemy = Instantiate(enemyPrefrab, transform.position, Quaternion.identity);
                enemy.Waypoints = Waypoints;
                _currentEnemy = enemy;
                
                OnEnemyGenerated.Invoke();

                if (maxEnemiesCount > 0)
                {
                    maxEnemiesCount--;
                }
                
                enemy.OnDefeated.AddListener(() =>
                {
                    OnEnemyDefeated(enemy);
                });
            }
        }

        public void StopGenerator()
        {
            if (_enemyGeneration != null)
            {
                StopCoroutine(_enemyGeneration);
                _timeBar?.gameObject.SetActive(false);
                _enemyGeneration = null;
            }
        }

        public void StartGenerator()
        {
            _enemyGeneration = StartCoroutine(EnemiesGenerator());
        }

        private IEnumerator EnemiesGenerator()
        {
            if (FirstDelay > 0)
            {
                _timeBar?.StartFilling(FirstDelay);
                yield return new WaitForSeconds(FirstDelay);
                // Cleared so a restarted generator does not wait the first delay again.
                FirstDelay = 0;
                CreateEnemy();
            }
            
            while (true)
            {
                // The timebar runs only while no enemy is alive, but the loop keeps ticking either
                // way.
                if (_currentEnemy == null)
                {
                    _timeBar?.StartFilling(cooldownTime);
                }
                yield return new WaitForSeconds(cooldownTime);
                CreateEnemy();
            }
        }

        private void OnEnemyDefeated(CEnemy enemy)
        {
            _currentEnemy = null;
            
            if (maxEnemiesCount == 0)
            {
                OnNoEnemiesLeft.Invoke();
                StopGenerator();
            }
            else if (_enemyGeneration != null)
            {
                // A defeat restarts the coroutine so the next spawn comes a full cooldown later,
                // and this happens only if the generator was running.
                StopGenerator();
                StartGenerator();
            }
        }
        
    }
}
