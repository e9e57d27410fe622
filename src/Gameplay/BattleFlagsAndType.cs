/*
 * Battle option flags and the battle type enum.
 */
namespace MW2.Gameplay {

    /// <summary>
    /// Flags 1 &lt;&lt; 0 to 1 &lt;&lt; 15 use the low 16 bits of an int; NoHeroes | NoSkills is 1
    /// | 4 = 5, and IgnoreDefaultPercent is 32768.
    /// </summary>
    [System.Flags]
    public enum BattleFlags {

        None = 0,
        NoHeroes = 1 << 0,
        NoMorale = 1 << 1,
        NoSkills = 1 << 2,
        NoUpgrade = 1 << 3,
        NoConvertToHouse = 1 << 4,
        NoConvertToTower = 1 << 5,
        NoConvertToSmithy = 1 << 6,
        ShowAllClouds = 1 << 7,
        NoPercentChooser = 1 << 8,
        NoSmithies = 1 << 9,
        ShowUpgradeArrows = 1 << 10,
        DefaultHouseNotSelected = 1 << 11,
        ShowSos = 1 << 12,
        ShowMyHero = 1 << 13,
        ShowMySkills = 1 << 14,
        IgnoreDefaultPercent = 1 << 15

    }

    /// <summary>
    /// Unknown is 99, leaving 5 to 98 free, so new types can be added below it without changing its
    /// value.
    /// </summary>
    public enum BattleType : byte {

        Rating = 0,
        Custom = 1,
        Arena = 2,
        Unranked = 3,
        Unranked2x2 = 4,
        Unknown = 99

    }

}
