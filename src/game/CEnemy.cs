/*
 * Enemy that walks to its first waypoint on Start, then either patrols all waypoints in a loop or
 * idles. Every frame it scares any workers inside its radar_zone collider. Patrol runs as an async
 * loop stopped through a token source that StopMoving cancels, so WaitForHero both halts the loop
 * and keeps the first patrol from starting. Defeat raises OnDefeated, spawns the death animation
 * at the enemy's position and destroys the object.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
	public class CEnemy : CMovingCharacter
	{
		public bool IsStatic;

		[HideInInspector]
		public UnityEvent OnDefeated = new UnityEvent();

		private Collider _threatZone;
		
		private CancellationTokenSource _patrolCancellationTokenSource;
		private int _patrolIndex;
		private bool _isWaitingForHero;
		
		private bool _isThreatZoneActive = true;
		
		public static readonly int AttackAction = Animator.StringToHash("attack");

		public List<Point> Waypoints { get; set; }

		protected override Animator StateMachine { get; set; }

		public void WaitForHero()
		{
			StopMoving();
			_isWaitingForHero = true;
		}

		public void Defeat()
		{	
			OnDefeated.Invoke();
			var die = Instantiate(CLevelController.Instance.DeathEnemyAnimationPrefab);
			die.transform.position = transform.position;
			Destroy(gameObject);
		}

		public void FightWith(IUniversalWorker hero)
		{
			SetDirection(hero.Position);
			StateMachine.Play(AttackAction);
		}

		public async void Patrol()
		{
			_patrolCancellationTokenSource = new CancellationTokenSource();
			_isWaitingForHero = false;
			// Each call creates a new token source, and _patrolIndex is kept between calls, so
			// patrolling again after WaitForHero resumes from the saved waypoint.
			await Patrol(_patrolCancellationTokenSource.Token);
		}

		protected override void StopMoving()
		{
			_patrolCancellationTokenSource?.Cancel();
			base.StopMoving();
		}

		//==============================================================
		
		protected void Start()
		{
			_threatZone = transform.Find("radar_zone")?.GetComponent<Collider>();
			MoveToRouteStartPoint();
		}
		
		protected void Update()
		{
			base.Update();
			if (_threatZone != null && _isThreatZoneActive)
			{
				CUnitController.Instance.GetWorkersInZone(_threatZone.bounds, false)
					.ForEach(worker => worker.ScareMe(this));
			}
		}

		//==============================================================
		
		private async void MoveToRouteStartPoint()
		{
			if (Waypoints != null && Waypoints.Count > 0)
			{
				await AwaitMoveTo(Waypoints[0]);
				if (Waypoints.Count > 1 && !_isWaitingForHero)
				{
					Patrol();
				}
				else
				{
					StateMachine.Play(Idle);
				}
			}	
		}
		
		private async Task Patrol(CancellationToken t)
		{
			if (Waypoints == null || Waypoints.Count <= 1)
				return;
			while (true)
			{
				// Cancellation is checked only between moves, so it takes effect once the current
				// AwaitMoveTo returns.
				if (t.IsCancellationRequested) break;
				// Wrapping to 0 makes the route loop. With 3 waypoints, for example, it visits 0,
				// 1, 2, 0, 1 and so on.
				if (_patrolIndex >= Waypoints.Count)
					_patrolIndex = 0;
				await AwaitMoveTo(Waypoints[_patrolIndex]);
				_patrolIndex += 1;
			}
		}
		
		
		public void TurnOffThreatZone()
		{
			_isThreatZoneActive = false;
		}

		public void TurnOnThreatZone()
		{
			_isThreatZoneActive = true;
		}
	}
}
