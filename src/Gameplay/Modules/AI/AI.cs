/*
 * Declares the AI algorithm enum and a per-point debug record for the AI6 implementation.
 */
namespace MW2.Gameplay.Modules.AI {

    public enum Algorithm : byte {

        None = 0,
        Ashley = 1,
        Bishop = 2,
        ChaseyLain = 3

    }

}

namespace MW2.Gameplay.Modules.AI.Impl.AI6 {

    /// <summary>
    /// Every field is nullable, so a value never filled stays null and is distinguishable from a
    /// real 0.
    /// </summary>
    public struct AI6PointDebugInfo {

        public float? defenseRank;
        public int? defenseNeed;
        public float? upgradeRank;
        public int? upgradeNeed;
        public float? relocationRank;
        public int? relocationNeed;
        public float? attackRank;
        public int? attackNeed;

    }

}
