using System;

namespace game
{
    /// <summary>
    /// What a build is made with; STANDARD (no flag) is the standard edition without cheats.
    /// </summary>
    [Flags]
    public enum BUILDS_TYPE
    {
        STANDARD = 0,
        COLLECTORS_EDITION = 1,
        MAP_CHEATS = 2,
        GAMEPLAY_CHEATS = 4
    }
}
