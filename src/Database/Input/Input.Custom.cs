/*
 * Input enumerations: target platforms as bit values, input modes, the actions those modes
 * trigger, and the device an input came from.
 */
namespace MW2.Database.Input {

    /// <summary>
    /// Each platform is a distinct bit, so sets combine with bitwise OR: PS4 | Windows is 2 | 16 =
    /// 18, and None (0) is the empty set.
    /// </summary>
    public enum Platform {

        None = 0,
        PS3 = 1 << 0,
        PS4 = 1 << 1,
        Xbox360 = 1 << 2,
        XboxOne = 1 << 3,
        Windows = 1 << 4,
        MacOSX = 1 << 5,
        Linux = 1 << 6,
        TvOS = 1 << 7,
        Switch = 1 << 8,

    }

    /// <summary>
    /// This enum and the two below number members from 0 in declaration order, so inserting a
    /// member anywhere but the end shifts every later value.
    /// </summary>
    public enum Mode : byte {

        None,
        UpgradeMenu,
        SkillsMenu,
        SkillsPanel,
        UnitsMove,
        UseSkill,
        Default,
        Emotion

    }

    /// <summary>
    /// Holds 32 members numbered 0 to 31; EmotionRage is 31, well inside the byte range.
    /// </summary>
    public enum Action : byte {

        None,
        Percent25,
        Percent50,
        Percent75,
        Percent100,
        Move,
        UpgradeToNextLevel,
        ConvertToHouse,
        ConvertToTower,
        ConvertToSmithy,
        SelectSlot1,
        SelectSlot2,
        SelectSlot3,
        SelectSlot4,
        SelectSkillSlotUp,
        SelectSkillSlotDown,
        SetSkill,
        BackToModeSkillsMenu,
        SetSkill1,
        SetSkill2,
        SetSkill3,
        LeftStick,
        ActivateCurrentSkill,
        Defeat,
        COOPGift,
        CancelCurrentSkill,
        FastRestart,
        RightStick,
        EmotionCry,
        EmotionGood,
        EmotionHappy,
        EmotionRage

    }

    public enum InputSource : byte {

        None,
        KeyboardAndMouse,
        Joystick,
        Touch

    }
    
}
