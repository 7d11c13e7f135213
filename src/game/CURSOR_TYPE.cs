/*
 * Enumerates three cursor kinds: system, game and hit.
 */
namespace game {
	public enum CURSOR_TYPE {
		SYSTEM_CURSOR,
		GAME_CURSOR,
		HIT_CURSOR
	}
}
