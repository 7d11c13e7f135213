/*
 * Enumerates the music themes a level can use.
 */
namespace game {
	public enum LEVEL_MUSIC_TYPE {
		/// <summary>
		/// RANDOM has value zero, so an unset field defaults to it rather than to a specific theme.
		/// </summary>
		RANDOM,
		VILLAGE_THEME,
		GRUNLAND_THEME,
		MYSTICAL_THEME,
		IGGDRASIL_THEME,
		AGARA_THEME,
		ASGARD_THEME,
		BATTLE_THEME,
		DUNGEON_THEME,
		GAME_1_4_THEME,
		GAME_1_6_THEME,
		HEIMHEL_THEME,
		MAIN_THEME,
		MENU_THEME_VB6,
		MENU_THEME_VB5,
		MENU_THEME_VB4,
		MUSPELHEIM_THEME,
		SWAMP_THEME,
		UNDERWATER_THEME,
		VALHALLA_THEME
	}
}
