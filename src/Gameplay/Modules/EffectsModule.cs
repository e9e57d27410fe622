namespace MW2.Gameplay.Modules {

    using System;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// Battle-wide effects slot; the timings it would drive are read from
    /// BattleParametersInfo.effects by the views themselves, so it only follows the life cycle.
    /// </summary>
    [Serializable]
    public class EffectsModule : ModuleBase {

        public EffectsModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

    }

}
