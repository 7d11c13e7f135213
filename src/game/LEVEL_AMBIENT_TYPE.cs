/*
 * Enumerates level ambient sounds; NONE is zero, so it is the default.
 */
namespace game {
	public enum LEVEL_AMBIENT_TYPE {
		NONE,
		SEA_WATER,
		ASGARD_1,
		ASGARD_2,
		BIRDS,
		FARM,
		BUZZING,
		LAVA,
		WIND,
		RIVER
	}
}
