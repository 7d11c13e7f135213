/*
 * Makes an enemy an interaction target that heroes can fight. When targeted it registers on the
 * waypoint nearest the enemy, and it starts a fight when work begins. On cancel it releases the
 * waypoint and resumes patrol, and it defeats the enemy once its stages complete.
 */
using UnityEngine;

namespace game
{
    [RequireComponent(typeof(CEnemy))]
    public class CEnemyInteractable : CInteractableObject
    {
        private CEnemy _enemyComponent;

        public override Point PlacePos
        {
            get
            {
                // Read fresh each time because a patrolling enemy moves; the setter stores into
                // the first slot of PlacePoses instead.
                return CWaypoints.Instance.GetNearPoint(transform.position);
            }

            set
            {
                if (PlacePoses.Count == 0)
                {
                    PlacePoses.Add(value);
                }
                else
                {
                    PlacePoses[0] = value;
                }
            }
        }

        public override void HandleInteraction()
        {
            // Registers on the waypoint nearest the current position, so workers head to where the
            // enemy is now.
            PlacePos = CWaypoints.Instance.GetNearPoint(transform.position).AddObject(this);
            base.HandleInteraction();
            
            if (IsWorkTarget)
            {
                // Holds the enemy in place only if it actually became a work target.
                _enemyComponent.WaitForHero();
            }
        }

        public override void StartWorking(IUniversalWorker worker)
        {
            base.StartWorking(worker);
            
            _enemyComponent.FightWith(worker);
            _enemyComponent.TurnOffThreatZone();
        }

        public override void CancelInteraction()
        {
            base.CancelInteraction();
            
            // Unregisters from the waypoint it registered on, before the enemy walks away again.
            base.PlacePos.RemoveObject(this);
            _enemyComponent.Patrol();
            _enemyComponent.TurnOnThreatZone();
        }

        protected override void OnObjectStagesComplete()
        {
            base.PlacePos.RemoveObject(this);
            _enemyComponent.Defeat();
        }

        protected override void Start()
        {
            _enemyComponent = GetComponent<CEnemy>();

            // Static enemies register on their waypoint at once; moving ones get a DangerWeight of
            // zero.
            if (_enemyComponent.IsStatic)
            {
                PlacePos = CWaypoints.Instance.GetNearPoint(transform.position).AddObject(this);
            }
            else
            {
                DangerWeight = 0;
            }
        }
    }
}
