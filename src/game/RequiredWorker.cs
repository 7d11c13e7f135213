/*
 * Serializable pairing of a worker type with an animation name.
 */
using System;

namespace game {
	[Serializable]
	public struct RequiredWorker {
		public E_PEOPLE_TYPE workerType;
		public string Animation;
	}
}
