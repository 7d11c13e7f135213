/*
 * Drives a worker character through a work cycle. AddTarget runs the worker to an interactable
 * object's place and starts work there. The object later calls StopWorking, and the worker either
 * carries the gathered resources to the drop point and heads home, or idles and walks home at half
 * speed. RemoveTarget and ScareMe end the cycle early and send the worker home, where
 * OnArrivedHome clears the scare, faces forward and hides the worker when invisible_wait_state is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace game
{
	public class CWorker : CMovingCharacter, IUniversalWorker
	{
		public static readonly int DanceAction = Animator.StringToHash("dance");
		public static readonly int FloatBag = Animator.StringToHash("isBag");
		public static readonly string SwitchVisibilityRoadProp = "switchVisibility";
		/// <summary>
		/// Workers of these hero types ignore ScareMe entirely.
		/// </summary>
		public static readonly List<E_PEOPLE_TYPE> ImmuneToScareTypes = new List<E_PEOPLE_TYPE>
		{
			E_PEOPLE_TYPE.E_HERO_BIG,
			E_PEOPLE_TYPE.E_HERO_SMALL,
			E_PEOPLE_TYPE.E_HERO_BIG_GOLD,
			E_PEOPLE_TYPE.E_HERO_SMALL_GOLD
		};
		
		public E_PEOPLE_TYPE hero_type;
		/// <summary>
		/// When true the worker stays hidden while waiting at home: Start and OnArrivedHome hide
		/// it, and AddTarget shows it again.
		/// </summary>
		public bool invisible_wait_state = true;
		/// <summary>
		/// Seconds the worker idles after a job that yielded no resources before it walks home.
		/// </summary>
		public float IdleAfterWorkTime = 2f;
		public bool isInactive = true;
		protected CUnitController UnitController;
		public float RunSpeed = 4f;
		public bool InitialRotateFace = true;

		private AudioSource _audioSource;
		private CInteractableObject _target;
		private ResourceList _bag;
		private bool _isScared;
		/// <summary>
		/// Replaced on each AddTarget; RemoveTarget cancels it so a pending AddTarget does not
		/// start work after its target was taken away.
		/// </summary>
		private CancellationTokenSource _awaitAddTargetCancellationTokenSource;
		private CAwardsController _awardsController;
		public Point LastRoadPoint
		{
			get
			{
				// The road point at the current index, or null for an empty road; IsInHome
				// compares this reference with HomePoint.
				return Road.Count == 0 ? null : Road[CurrentRoadPointIndex];
			}
		}

		E_PEOPLE_TYPE IUniversalWorker.worker_type
		{
			get { return hero_type; }
		}
		public Vector3 Position
		{
			get { return transform.position;}
		}
		public Point HomePoint { get; set; }
		public Point ResourceDropPoint { get; protected set; } 
		protected override Animator StateMachine { get; set; }

		public void PlayAnim(string animName)
		{
			StateMachine.Play(animName);
		}

		public bool IsFreeState()
		{
			// A worker counts as available only when it is active, has no target, carries no bag
			// and is not scared.
			return !isInactive && _target == null && _bag == null && !_isScared;
		}

		public void SetHomePoint(Vector3 newPointOffset, bool updatePosition = true)
		{
			// The home is snapped to the waypoint nearest the given position, so the worker may
			// end up slightly off that position.
			HomePoint = CWaypoints.Instance.GetNearPoint(newPointOffset);
			if (updatePosition)
			{
				SetCurrentPosition(HomePoint.position);
			}
		}

		public async void GoHome()
		{
			// Already at home, so only the arrival handling (scare reset, idle, facing, hiding)
			// runs, with no move.
			if (IsInHome())
			{
				OnArrivedHome();
				return;
			}
			await AwaitMoveTo(HomePoint, true, OnArrivedHome);
		}

		public bool IsInHome()
		{
			return LastRoadPoint == HomePoint;
		}

		public virtual async void AddTarget(CInteractableObject target)
		{
			_awaitAddTargetCancellationTokenSource = new CancellationTokenSource();
			var cancellationToken = _awaitAddTargetCancellationTokenSource.Token;
			
			_target = target;
			Speed = RunSpeed;
			IsVisible = true;
			await AwaitMoveTo(_target.GetPlacePos(hero_type));
			// If RemoveTarget cancelled during the move, the worker is already heading home and
			// must not start working.
			if (cancellationToken.IsCancellationRequested) return;
			this.ExecAtTheEndOfFrame(() =>
			{
				SetDirection(_target.transform.position);
				_target.StartWorking(this);
			});
		}

		public void RemoveTarget(CInteractableObject target)
		{
			if (_target != target) return;
			
			_target = null;
			_awaitAddTargetCancellationTokenSource.Cancel();
			GoHome();
		}

		public async void StopWorking(CInteractableObject obj)
		{
			// Only the current target may end the work; a mismatch or a missing target is logged
			// and ignored.
			if (obj != _target || _target == null)
			{
				Debug.Log("IF YOU SEE THIS, THERE IS A BUG PROBABLY");
				return;
			}
			// Resources are taken before _target is cleared because GetResourcesFromTarget reads
			// the object's current stage.
			_bag = GetResourcesFromTarget(_target);

			_target = null;
			StateMachine.Play(CMovingCharacter.Idle);

			if (_bag != null)
			{
				await GoToResourceDropPoint();
				GoHome();
				
			}
			else
			{
                // With no resources the worker waits IdleAfterWorkTime seconds, then walks home at
                // half RunSpeed, which is 2 with the default RunSpeed of 4.
                await AwaitWaitThenExec(IdleAfterWorkTime, () => { Speed = RunSpeed / 2f; GoHome(); });
			}
		}


		public virtual void ScareMe(CEnemy enemy = null)
		{
			// Workers that are already scared or at home are skipped, so the award progress below
			// counts once per scare.
			if (_isScared || IsInHome() || ImmuneToScareTypes.Contains(hero_type)) return;

			_awardsController.AddAwardCollectableProgress(AwardCollectableType.SCARED_BY_ENEMY);

			Speed = RunSpeed;
			_isScared = true;
			SetEffectByName("scary_particle", true);

			if (_target != null)
			{
				// Cancelling the interaction makes the object stop counting this worker as busy and
				// reaches RemoveTarget, which sends the worker home.
				_target.CancelInteraction();
				StateMachine.Play(CMovingCharacter.Idle);
			}
			else
			{
				GoHome();
			}
		}
		
		public void SetWorkAnimation(string animationName, float animationTime)
		{
			// Only layer 0 is checked; a missing state falls back to Idle with a warning that
			// names the worker and its target.
			if (StateMachine.HasState(0, Animator.StringToHash(animationName)))
			{
				StateMachine.Play(animationName);
			}
			else
			{
				Debug.LogWarning("Animation " + animationName  + " does not exists for worker " + gameObject.name + ". Target: " + _target.gameObject.name);
				StateMachine.Play(CMovingCharacter.Idle);
			}
		}
		
		public void SetInvisibleWaitState(bool state)
		{
			invisible_wait_state = state;
		}

		protected async Task GoToResourceDropPoint()
		{
			// The bag float stays at 1 for the whole trip and is reset only after the resources
			// are handed to the level.
			StateMachine.SetFloat(FloatBag, 1f);
			await AwaitMoveTo(ResourceDropPoint);
			GameController.Instance.GetSoundManager().StartSound(this, _audioSource, CUnitController.Instance.putRes);
			CLevelController.Instance.AddResource(this._bag);
			_bag = null;
			StateMachine.SetFloat(FloatBag, 0f);
			StateMachine.Play(CMovingCharacter.Idle);
		}

		protected void Start()
		{
			_awardsController = GameController.Instance.GetAwardsController();
			SetHomePoint(transform.position);
			InitSpeedActions();
			// The unit controller and its drop position are read at the end of the first frame, so
			// ResourceDropPoint is null until then.
			this.ExecAtTheEndOfFrame(() =>
			{
				UnitController = CUnitController.Instance; 
				ResourceDropPoint = UnitController.PlacePos;
			});
			_audioSource = GameController.Instance.GetSoundManager().AttachSfxAudioSource(gameObject);
			IsVisible = !invisible_wait_state;
			if (InitialRotateFace)
			{
				SetDirection(transform.position - CommonIncludes.PlaneForwardDirection);
			}
			Speed = RunSpeed;
		}

		private void InitSpeedActions()
		{
			OnSpeedUpActivated = () => { SetEffectByName("fast_particle", true); };
			OnSpeedUpDeactivated = () => { SetEffectByName("fast_particle", false); };
			
			OnSlowDownActivated = () => { SetEffectByName("slow_particle", true); };
			OnSlowDownDeactivated = () => { SetEffectByName("slow_particle", false); };
		}
		
		protected override void SetRoadProperty(string property)
		{
			// Ladder properties come in pairs along a road: the first one fires the animator
			// trigger of that name and records it, and the next one clears it without a trigger.
			if (property == IsLadderUpRoadProp || property == IsLadderDownRoadProp)
			{
				if (ActiveRoadProperty == null)
				{
					StateMachine.SetTrigger(Animator.StringToHash(property));
					ActiveRoadProperty = property;
				}
				else
				{
					ActiveRoadProperty = null;
				}
			}
			else if (property == SwitchVisibilityRoadProp)
			{
				// Each switch marker flips visibility, so passing two markers restores the
				// original state.
				IsVisible = !IsVisible;
				ActiveRoadProperty = SwitchVisibilityRoadProp;
			}
			else if (property == SwitchMaskVisibilityRoadProp)
			{
				SwitchMaskVisibility();
			}
			else
			{
				// Any other property is stored as active; an empty one clears it.
				ActiveRoadProperty = property != string.Empty ? property : null;
			}
		}

		private ResourceList GetResourcesFromTarget(CInteractableObject target)
		{
			ResourceList res = target.CurrentStage.Incom.Resources;

			// AddHiddenResources receives the stage income before the empty check, so it is called
			// even for a null or empty list.
			CLevelController.Instance.AddHiddenResources(res);

			if (res == null || res.IsEmpty()) return null;
			
			// A non-empty income goes through the level's income bonus, and the result becomes the
			// worker's bag.
			return CLevelController.Instance.UseAllIncomeResourcesBonus(res);
		}

		protected virtual void OnArrivedHome()
		{
			// Arriving home ends any scare, which makes the worker free again and open to new
			// scares.
			SetEffectByName("scary_particle", false);
			_isScared = false;
			
			if (invisible_wait_state)
			{
				IsVisible = false;
			}
			StateMachine.Play(CMovingCharacter.Idle);
			SetDirection(transform.position - CommonIncludes.PlaneForwardDirection);
		}
	}
}
