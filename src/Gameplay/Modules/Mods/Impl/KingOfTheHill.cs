/*
 * Runs king of the hill. Each player starts with a score from map preferences, and the match ends
 * once a score reaches zero or below. In free-for-all the player at or below zero with the lowest
 * score is spared, and every other player is defeated. In co-op the first team with such a member
 * is spared, and all other teams are defeated. playersToDefeat holds these results for TestPlayer.
 */
using System.Collections.Generic;
using MW2.Database;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Managers;
using UnityEngine;
using Map = MW2.Database.Map;

namespace MW2.Gameplay.Modules.Mods.Impl {
    public class KingOfTheHill : ModBase {
        public override ModType modType { get { return ModType.KingOfTheHill; } }

        private readonly Dictionary<Player, bool> playersToDefeat = new Dictionary<Player, bool>();
        public KingOfTheHill(IGameplayControl gameplayControl, Battle battle) : base(gameplayControl, battle) {
            // Scores are set here once, before any tick, by the map's value for FFA or COOP; other
            // modes leave scores unchanged.
            SetStartScore();
        }

        private void SetStartScore() {
            var players = battle.players.players;
            var mode = battle.parameters.common.mode;
            switch(mode) {
                case Map.Mode.FFA: {
                        var score = battle.map.preferences.kingOfTheHillFFAScore;
                        for(int i = 0; i < players.Length; i++) {
                            players[i].kingOfTheHillScore = score;
                        }
                        break;
                    }
                case Map.Mode.COOP: {
                        var score = battle.map.preferences.kingOfTheHillCoopScore;
                        for(int i = 0; i < players.Length; i++) {
                            players[i].kingOfTheHillScore = score;
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        public override void AdvanceTick(float deltaTime) {
            base.AdvanceTick(deltaTime);

            var mode = battle.parameters.common.mode;
            switch(mode) {
                case Map.Mode.FFA:
                    CheckFFAMode();
                    break;
                case Map.Mode.COOP:
                    CheckCoopMode();
                    break;
                default:
                    break;
            }
        }

        public override bool TestPlayer(Player player) {
            bool defeat = false;
            return playersToDefeat.TryGetValue(player, out defeat) && !defeat;
        }

        private void CheckFFAMode() {
            var players = battle.players.players;
            Player loser = null;

            for(int i = 0; i < players.Length; i++) {
                var player = players[i];
                // All marks reset every tick, so TestPlayer reflects the current scores.
                playersToDefeat[player] = false;
                if(player.kingOfTheHillScore > 0) {
                    continue;
                }

                // Among players at or below zero, the lowest score wins, and the first one found
                // wins a tie. Example: with scores 5, 0 and -3 the third player is spared and the
                // first two are defeated.
                if(loser == null || loser.kingOfTheHillScore > player.kingOfTheHillScore) {
                    loser = player;
                }
            }

            if(loser == null) {
                return;
            }

            for(int i = 0; i < players.Length; i++) {
                var player = players[i];
                if(player != loser) {
                    playersToDefeat[player] = true;
                    gameplayControl.Defeat(player, Battle.Results.DefeatStatus.Lose);
                }
            }
        }

        private void CheckCoopMode() {
            var teams = battle.players.teams;
            int negativeTeamIndex = -1;
            for(int i = 0; i < teams.Length; i++) {
                var team = teams[i];
                for(int j = 0; j < team.Length; j++) {
                    var player = team[j];
                    // Only the first member at or below zero is needed; the team index is taken
                    // and both loops stop.
                    if(player.kingOfTheHillScore <= 0) {
                        negativeTeamIndex = i;
                        break;
                    }
                }

                if(negativeTeamIndex >= 0) {
                    break;
                }
            }

            if(negativeTeamIndex < 0) {
                return;
            }

            for(int i = 0; i < teams.Length; i++) {
                if(i == negativeTeamIndex) {
                    continue;
                }

                var players = teams[i];
                for(int j = 0; j < players.Length; j++) {
                    var player = players[j];
                    // Only defeated players are written in co-op, so members of the spared team
                    // are never written and test false.
                    playersToDefeat[player] = true;
                    gameplayControl.Defeat(player, Battle.Results.DefeatStatus.Lose);
                }
            }
        }
    }

}
