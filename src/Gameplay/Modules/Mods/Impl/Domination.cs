/*
 * Ends domination matches once every domination point has a non-neutral owner and no point's
 * domination timer is still running. In free-for-all, living players who own no domination point
 * are defeated. In co-op, all other teams are defeated once the points are held by members of a
 * single team. playersToDefeat keeps each player's result from the last check for TestPlayer.
 */
using System.Collections.Generic;
using MW2.Database;
using MW2.Gameplay.Modules.Gameplay;
using Map = MW2.Database.Map;

namespace MW2.Gameplay.Modules.Mods.Impl {
    public class Domination : ModBase {
        public override ModType modType { get { return ModType.Domination; } }
        /// <summary>
        /// Player to whether the last check marked them for defeat.
        /// </summary>
        private readonly Dictionary<Player, bool> playersToDefeat = new Dictionary<Player, bool>();
        public Domination(IGameplayControl gameplayControl, Battle battle) : base(gameplayControl, battle) {
        }

        public override void AdvanceTick(float deltaTime) {
            base.AdvanceTick(deltaTime);

            var mode = battle.parameters.common.mode;
            switch(mode) {
                case Map.Mode.FFA:
                    CheckFFAMode();
                    break;
                case Map.Mode.COOP:
                    CheckCOOPMode();
                    break;
                default:
                    break;
            }
        }

        public override bool TestPlayer(Player player) {
            bool defeat = false;
            // True only for players the last check wrote as not defeated; before the first check
            // the dictionary is empty, so every player tests false.
            return playersToDefeat.TryGetValue(player, out defeat) && !defeat;
        }

        private void CheckFFAMode() {
            var points = battle.gameplay.points;
            var neutral = battle.players.neutral;

            var players = battle.players.players;
            for(int i = 0; i < players.Length; i++) {
                // Every player starts marked for defeat and is cleared only by owning a domination
                // point.
                playersToDefeat[players[i]] = true;
            }

            for(int i = 0; i < points.Count; i++) {
                var point = points[i];
                if(!point.isDominationPoint) {
                    continue;
                }

                if(point.baseModule.values.dominationTimer > 0) {
                    // A running timer on any domination point ends this tick's check, leaving the
                    // marks as they are.
                    return;
                }

                var owner = point.GetOwner();
                if(owner == neutral) {
                    return;
                }

                // Example: with players A, B and C and two settled points owned by A and B, only C
                // stays marked and is defeated.
                playersToDefeat[owner] = false;
            }

            for(int i = 0; i < players.Length; i++) {
                var player = players[i];
                if(player.dead) {
                    continue;
                }

                if(playersToDefeat[player]) {
                    gameplayControl.Defeat(player, Battle.Results.DefeatStatus.Lose);
                }
            }
        }

        private void CheckCOOPMode() {
            var points = battle.gameplay.points;
            var neutral = battle.players.neutral;

            var teams = battle.players.teams;
            int victoryTeamIndex = -1;

            var players = battle.players.players;
            for(int i = 0; i < players.Length; i++) {
                // Every player starts unmarked; only players on the losing teams are marked below.
                playersToDefeat[players[i]] = false;
            }

            for(int i = 0; i < points.Count; i++) {
                var point = points[i];
                if(!point.isDominationPoint) {
                    continue;
                }

                if(point.baseModule.values.dominationTimer > 0) {
                    return;
                }

                var owner = point.GetOwner();
                if(owner == neutral) {
                    return;
                }


                // Finds the owner's team. The first owned point fixes the team, and a point owned
                // by a different team ends the check without defeats.
                for(int j = 0; j < teams.Length; j++) {
                    var team = teams[j];
                    for(int k = 0; k < team.Length; k++) {
                        if(owner == team[k]) {
                            if(victoryTeamIndex == -1) {
                                victoryTeamIndex = j;
                                break;
                            } else {
                                if(victoryTeamIndex != j) {
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // Stays -1 when the owners belong to no team, so no one is defeated.
            if(victoryTeamIndex < 0) {
                return;
            }

            for(int i = 0; i < teams.Length; i++) {
                if(i == victoryTeamIndex) {
                    continue;
                }

                var losers = teams[i];
                for(int j = 0; j < losers.Length; j++) {
                    var player = losers[j];
                    playersToDefeat[player] = true;
                    gameplayControl.Defeat(player, Battle.Results.DefeatStatus.Lose);
                }
            }
        }

    }
}
