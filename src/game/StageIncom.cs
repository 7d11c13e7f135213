/*
 * Serializable wrapper holding the single ResourceList that makes up a stage's income.
 */
using System;

namespace game {
	[Serializable]
	public struct StageIncom {
		public ResourceList Resources; 
	}
}
