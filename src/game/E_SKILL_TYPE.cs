/*
 * Enumerates skill kinds; E_LAST has value seven, the count of the members before it.
 */
namespace game {
	public enum E_SKILL_TYPE {
		E_SKILL_FAST_SPEED,
		E_SKILL_FREEZE,
		E_SKILL_FAST_RES_GENERATE,
		E_SKILL_PLUS_RES_3,
		E_SKILL_MORE_RES,
		E_SKILL_PLUS_WORKER,
		E_SKILL_PLUS_RES_6,
		E_LAST
	}
}
