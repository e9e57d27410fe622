/*
 * Ends players in conquest mode once they lose all their units. While the environment reports
 * units outside the map, no check runs. In free-for-all each living player with no units is
 * defeated. In co-op a whole team is defeated once none of its members has units.
 */
using MW2.Database;
using Map = MW2.Database.Map;

namespace MW2.Gameplay.Modules.Mods.Impl {
    public class Conquest : ModBase {
        public override ModType modType { get { return ModType.Conquest; } }

        public Conquest(IGameplayControl gameplayControl, Battle battle) : base(gameplayControl, battle) {
        }

        public override void AdvanceTick(float deltaTime) {
            base.AdvanceTick(deltaTime);

            // The check is skipped for the whole tick while any units are outside the map.
            if(battle.environment.hasOutmapUnits) {
                return;
            }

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

        private void CheckFFAMode() {
            var players = battle.players.players;
            for(int i = 0; i < players.Length; i++) {
                var player = players[i];
                // Dead players are skipped, so Defeat is not sent to them again.
                if(player.dead || player.hasAnyUnits) {
                    continue;
                }

                gameplayControl.Defeat(player, Battle.Results.DefeatStatus.Lose);
            }
        }

        private void CheckCoopMode() {
            var teams = battle.players.teams;

            //find team with defeated players

            int defeatedTeamIndex = -1;
            for(int i = 0; i < teams.Length; i++) {
                var team = teams[i];

                // An empty team is never counted as defeated.
                var isDefeatedTeam = team.Length > 0;
                for(int j = 0; j < team.Length; j++) {
                    var player = team[j];
                    var hasUnits = TestPlayer(player);
                    if(hasUnits) {
                        isDefeatedTeam = false;
                        break;
                    }
                }

                // When more than one team has lost all its units, the one with the highest index
                // is chosen.
                if(isDefeatedTeam) {
                    defeatedTeamIndex = i;
                }
            }

            //if we cannot find team with defeated players than game still not ended
            if(defeatedTeamIndex < 0) {
                return;
            }


            //in other case disable control for defeated players
            for(int i = 0; i < teams.Length; i++) {
                if(i != defeatedTeamIndex) {
                    continue;
                }

                var team = teams[i];
                for(int j = 0; j < team.Length; j++) {
                    var player = team[j];

                    gameplayControl.Defeat(player, Battle.Results.DefeatStatus.Lose);
                }
            }
        }

        /// <summary>
        /// A player still counts as in the game while owning any unit.
        /// </summary>
        public override bool TestPlayer(Player player) {
            return player.hasAnyUnits;
        }
    }

}
