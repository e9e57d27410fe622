/*
 * Runs a timed match. A countdown is stored in the shared gameplay values, set once from the map
 * for the AI complexity and the multiplayer or emulator flag. Each simulation tick subtracts time,
 * and once the countdown is at or below zero all players are passed to Defeat on every tick.
 * Update shows the remaining whole seconds on the HUD only when that number changes.
 */
using MW2.Database;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Managers;
using Rewired;
using UnityEngine;

namespace MW2.Gameplay.Modules.Mods.Impl {
    public class TimeMod : ModBase {
        public override ModType modType { get { return ModType.TimeMod; } }

        private bool isInited;
        private int secondsToEnd;
        public TimeMod(IGameplayControl gameplayControl, Battle battle) : base(gameplayControl, battle) {
        }

        public float cooldown {
            get {
                // Kept in gameplayControl.values, so anything reading those values sees the same
                // countdown.
                return gameplayControl.values.cooldown;
            }
            set {
                gameplayControl.values.cooldown = value;
            }
        }

        public override bool TestPlayer(Player player) {
            // The same answer for every player: true while time remains.
            return cooldown > 0;
        }

        public bool InitCooldown() {
            if(isInited) {
                return true;
            }

            // Until the battle has a map this returns false, and the countdown does not start.
            if(battle.map == null) {
                return false;
            }

            var isMultiplayer = battle.parameters.common.isMultiplayer;
            var emulator = battle.matchingParameters.emulator;
            var complexity = battle.matchingParameters.GetAIComplexity();

            // The two flags are combined with a non-short-circuit OR, so the multiplayer timing
            // applies when either one is set.
            cooldown = battle.map.timeMod.GetCooldown(complexity, isMultiplayer | emulator);
            isInited = true;

            return true;
        }

        public override void AdvanceTick(float deltaTime) {
            base.AdvanceTick(deltaTime);

            UpdateCooldown(deltaTime);
        }

        private void UpdateCooldown(float deltaTime) {
            if(!InitCooldown()) {
                return;
            }
            cooldown -= deltaTime;
            if(cooldown > 0) {
                return;
            }

            CheckLosers();
        }

        private void CheckLosers() {
            var players = battle.players.players;
            // Called on each tick once time has run out.
            gameplayControl.Defeat(players);
        }

        public override void Update(float deltaTime) {
            base.Update(deltaTime);

            // Truncated toward zero, so 12.7 shows 12 and the HUD is not touched again until the
            // value drops below 12.
            var cooldown = (int)this.cooldown;
            if(secondsToEnd == cooldown) {
                return;
            }

            secondsToEnd = cooldown;
            var hudScreen = battle.GetRoot().hudScreen;
            hudScreen.SetTimeToEndGame(cooldown);
        }

    }
}
