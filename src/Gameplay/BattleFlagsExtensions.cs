namespace MW2.Gameplay {

    public static class BattleFlagsExtensions {

        /// <summary>
        /// True when every flag of mask is set.
        /// </summary>
        public static bool ContainsMask(this BattleFlags flags, BattleFlags mask) {

            return (flags & mask) == mask;

        }

    }

}
