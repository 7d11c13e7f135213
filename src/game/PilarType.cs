/*
 * Enumerates five colour kinds; BLUE_PILAR is zero, so it is the default.
 */
namespace game {
	public enum PilarType {
		BLUE_PILAR,
		GREEN_PILAR,
		PURPLE_PILAR,
		RED_PILAR,
		YELLOW_PILAR
	}
}
