/*
 * An enemy spawner that is itself interactable. Every cooldownTime seconds it spawns an enemy
 * unless maxEnemies are already alive, and finishing its stages stops spawning and disables it.
 * Its Graph points, snapped to the nearest global waypoints, form the one path list that every
 * spawned enemy shares.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


namespace game
{
    [RequireComponent(typeof(Graph))]
    public class CEnemyBuilding : CInteractableObject
    {
        public CEnemy enemyPrefrab;
        public readonly List<Point> waypoints = new List<Point>();

        [SerializeField] private int maxEnemies = 1;
        [SerializeField] private float cooldownTime = 3f;
        private readonly List<CEnemy> enemies = new List<CEnemy>();
        private Graph graph;

        protected override void Start()
        {
            base.Start();

            graph = GetComponent<Graph>();
            // Graph points are local, so they are turned into world positions before snapping.
            graph.points.ForEach(point =>
                waypoints.Add(CWaypoints.Instance.GetNearPoint(graph.transform.TransformPoint(point.point))));
            StartCoroutine(EnemiesGenerator());
        }

        public void CreateEnemy()
        {
            if (enemies.Count < maxEnemies)
            {
                var enemy = Instantiate(enemyPrefrab);
                enemy.Waypoints = waypoints;
                // A defeated enemy frees a slot and is destroyed.
                enemy.OnDefeated.AddListener(() => RemoveEnemy(enemy));
                enemies.Add(enemy);
            }
        }

        public void RemoveEnemy(CEnemy enemy)
        {
            enemies.Remove(enemy);
            Destroy(enemy.gameObject);
        }

        protected override void OnObjectStagesComplete()
        {
            // Stops the spawn loop; enemies already out remain.
            StopAllCoroutines();
            CreateDefaultVfx();
            InteractionDisabled = true;
        }

        private IEnumerator EnemiesGenerator()
        {
            while (true)
            {
                yield return new WaitForSeconds(cooldownTime);
                CreateEnemy();
            }
        }
    }
}
