/*
 * Serializable pair of integers giving an edge's start and end.
 */
using System;

namespace game {
	[Serializable]
	public struct Edge {
		public int start;
		public int end;
	}
}
