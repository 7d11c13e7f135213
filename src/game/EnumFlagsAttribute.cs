/*
 * Attribute with no members, placed on enum fields such as GameControllerConfig's build type.
 */
using UnityEngine;

namespace game
{
    public class EnumFlagsAttribute : PropertyAttribute
    {
    }
}
