namespace MW2.Gameplay.Modules {

    using System;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// Battle time measured in simulation ticks, so timeouts behave the same on every peer and in
    /// replays.
    /// </summary>
    [Serializable]
    public class TimeModule : ModuleBase {

        public TimeModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        /// <summary>
        /// True once at least the given seconds of battle time have passed since the tick. For
        /// example, 30 ticks of 0.033 s after sinceTick make IsPast(sinceTick, 0.99f) true.
        /// </summary>
        public bool IsPast(long sinceTick, float seconds) {

            var elapsed = (this.battle.GetTick() - sinceTick) * this.battle.network.GetTickTime();
            return elapsed >= seconds;

        }

    }

}
