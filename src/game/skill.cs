/*
 * Delegate type for callbacks that take a name string and a float time cost.
 */
namespace game {
	public delegate void SkillDelegate(string f_name, float timeCost);
}
