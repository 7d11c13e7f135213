/*
 * Serializable stage cost: a ResourceList plus a sprite for special requirements.
 */
using System;
using UnityEngine;

namespace game {
	[Serializable]
	public struct StagePrice {
		public Sprite SpecialRequirementsSprite;
		public ResourceList Resources;
	}
}
