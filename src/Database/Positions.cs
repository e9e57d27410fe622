/*
 * Declares a race-info contract that adds a UI colour to IManualEvent, and the map enumerations
 * for AI difficulty, map colour, game mode, team, UI corner and zone type.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database {

    public interface IRaceInfo : IManualEvent {

        Color GetUIColor();

    }

}

namespace MW2.Database.Map {

    /// <summary>
    /// Difficulties are single bits so they combine; All is -1 with every bit set, so All &amp;
    /// Hard is Hard (4).
    /// </summary>
    public enum AIComplexitySupport {

        None = 0,
        Easy = 1,
        Normal = 2,
        Hard = 4,
        Expert = 8,
        All = -1

    }

    public enum MapType : byte {

        Green = 0,
        Yellow = 1,
        White = 2,
        DarkGreen = 3,
        Blue = 4

    }

    /// <summary>
    /// Any is 3, which is FFA | COOP only; SRT (4) and EndlessMode (8) are not part of it.
    /// </summary>
    [System.Flags]
    public enum Mode : byte {

        FFA = 1,
        COOP = 2,
        Any = 3,
        SRT = 4,
        EndlessMode = 8

    }

    public enum Team : byte {

        None = 0,
        Team1 = 1,
        Team2 = 2,
        Team3 = 3,
        Team4 = 4

    }

    public enum UICorner : byte {

        Auto = 0,
        LeftTop = 1,
        LeftBottom = 2,
        RightTop = 3,
        RightBottom = 4

    }

    /// <summary>
    /// Values are single bits from 1 to 64, so several can share one byte, e.g. BlindZone |
    /// Slowdown = 3.
    /// </summary>
    public enum ZoneType : byte {

        None = 0,
        BlindZone = 1,
        Slowdown = 2,
        Toad = 4,
        SkillZone1 = 8,
        SkillZone2 = 16,
        SkillZone3 = 32,
        SkillZone4 = 64

    }

}
