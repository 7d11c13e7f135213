/*
 * Serializable pair of events: a start event that passes a float and an end event.
 */
using System;
using UnityEngine.Events;

namespace game {
	[Serializable]
	public struct Interaction {
		public UnityEventFloat StartInteraction;
		public UnityEvent EndInteraction;
	}
}
