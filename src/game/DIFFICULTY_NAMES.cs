/*
 * Difficulty levels; NORMAL is zero, so an unset field reads as NORMAL.
 */
using System;
using UnityEngine;

namespace game {
	[Serializable]
	public enum DIFFICULTY_NAMES {
		NORMAL = 0,
		EASY = 1,
		HARD = 2
	}
}
