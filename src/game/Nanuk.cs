/*
 * Hero that can be sent to a force place, where it attacks. While it is away, its own interactable
 * is disabled and has no danger weight. On arrival home OnArrivedHomeEvent fires, and both
 * settings are restored.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
	public class Nanuk : CHero
	{
		public UnityEvent OnArrivedHomeEvent = new UnityEvent();

		public CInteractableObject _interactableObject;

		public async void MoveToForceplace(CInteractableObject forcePlace)
		{
			_interactableObject.InteractionDisabled = true;
			_interactableObject.DangerWeight = 0;
			// The target spot is the child named nanuk_position, snapped to its nearest waypoint.
			var spawnPos = forcePlace.transform.Find("nanuk_position");
			var spawnPoint = CWaypoints.Instance.GetNearPoint(spawnPos.position);
			await AwaitMoveTo(spawnPoint);
			StateMachine.Play("attack");
		}

		protected override void OnArrivedHome()
		{
			base.OnArrivedHome();
			
			OnArrivedHomeEvent.Invoke();
			StateMachine.Play(CMovingCharacter.Idle);
			
			_interactableObject.InteractionDisabled = false;
			_interactableObject.DangerWeight = 1;
		}

		protected new void Start()
		{
			base.Start();
			_interactableObject = GetComponent<CInteractableObject>();
		}
	}
}
