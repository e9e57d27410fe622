namespace MW2.Gameplay.Modules.AI {

    using System;
    using System.Collections.Generic;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// Holds the battle's bots: every bot player registers here with the map's algorithm when it
    /// is created. The module runs in the gameplay time group with the simulation; the decisions
    /// of the algorithms are not part of this module.
    /// </summary>
    [Serializable]
    public class Module : ModuleBase {

        public class Bot {

            public readonly Player player;
            public readonly Algorithm algorithm;

            public Bot(Player player, Algorithm algorithm) {

                this.player = player;
                this.algorithm = algorithm;

            }

        }

        /// <summary>
        /// Raised by tutorial bots when the next tutorial panel should be shown.
        /// </summary>
        [NonSerialized] public readonly ME.Events.SimpleEvent onShowNextTutorialPanel = new ME.Events.SimpleEvent();

        [NonSerialized] public readonly List<Bot> bots = new List<Bot>();

        public Module(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public override ModuleGroup group => ModuleGroup.Gameplay;

        /// <summary>
        /// A player registers once; registering again replaces its algorithm.
        /// </summary>
        public void Register(Player player, Algorithm algorithm) {

            this.bots.RemoveAll(x => x.player == player);
            this.bots.Add(new Bot(player, algorithm));

        }

        public override void OnUnload(Action callback) {

            this.bots.Clear();
            this.onShowNextTutorialPanel.RemoveAllListeners();

            base.OnUnload(callback);

        }

    }

}
