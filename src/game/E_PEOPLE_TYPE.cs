/*
 * Enumerates worker and hero kinds, with E_NONE placed last, after every other kind.
 */
namespace game {
	public enum E_PEOPLE_TYPE {
		E_WORKER,
		E_HERO_SMALL,
		E_TIME,
		E_HERO_BIG,
		E_CLICK,
		E_HERO_BIG_GOLD,
		E_HERO_SMALL_GOLD,
		E_HAIMDALL,
		E_LOKI,
		E_THOR,
		E_FREYA,
		E_RATATOSK,
		E_RATATOSK_GOLD,
		E_EIKTHYRNIR,
		E_NANUK,
		E_NONE
	}
}
