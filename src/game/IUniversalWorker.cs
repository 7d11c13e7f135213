/*
 * Contract for workers: their type, position, a work animation, and stopping work on a
 * CInteractableObject.
 */
using UnityEngine;

namespace game {
	public interface IUniversalWorker {
		E_PEOPLE_TYPE worker_type { get; }
		Vector3 Position { get;}
		void SetWorkAnimation (string animationName, float animationTime);
		void StopWorking (CInteractableObject obj);
	}
}
