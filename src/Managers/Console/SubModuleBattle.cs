/*
 * Gives console commands access to the players of the running battle, picking either the one
 * player of a given color or every player whose team or color matches a PlayerType filter. Both
 * lookups read the battle anew on each call, so they follow whichever battle is current at that
 * moment.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace MW2.Managers.Console {

    public class SubModuleBattle : SubModuleBase {
        
        /// <summary>
        /// Read on every access rather than stored, so lookups always use the battle that is
        /// current at call time.
        /// </summary>
        protected MW2.Gameplay.Battle battle {
            get {
                return MW2.Gameplay.Battle.current;
            }
        }

        public MW2.Gameplay.Player GetPlayer(MW2.Database.RaceInfo.PlayerColor playerColor) {
            // First throws if no player has this color, so callers must be sure the color is in
            // play.
            return this.battle.players.allPlayers.First(player => player.info.color == playerColor);
        }

        public List<MW2.Gameplay.Player> GetPlayers(PlayerType playerType) {
            // Defaults to matching nobody, so a PlayerType not handled below yields an empty list.
            System.Func<MW2.Gameplay.Player, bool> fn = player => false;
            switch (playerType) {
                case PlayerType.Team1: fn = player => player.team == Database.Map.Team.Team1; break;
                case PlayerType.Team2: fn = player => player.team == Database.Map.Team.Team2; break;
                case PlayerType.Team3: fn = player => player.team == Database.Map.Team.Team3; break;
                case PlayerType.Team4: fn = player => player.team == Database.Map.Team.Team4; break;
                case PlayerType.Blue: fn = player => player.info.color == Database.RaceInfo.PlayerColor.Blue; break;
                case PlayerType.Green: fn = player => player.info.color == Database.RaceInfo.PlayerColor.Green; break;
                case PlayerType.Red: fn = player => player.info.color == Database.RaceInfo.PlayerColor.Red; break;
                case PlayerType.Orange: fn = player => player.info.color == Database.RaceInfo.PlayerColor.Orange; break;
                case PlayerType.Neutral: fn = player => player.info.color == Database.RaceInfo.PlayerColor.Neutral; break;
                case PlayerType.All: fn = player => true; break;
            }
            var players = new List<MW2.Gameplay.Player>();
            foreach (var player in this.battle.players.allPlayers) {
                if (fn.Invoke(player) == true) {
                    players.Add(player);
                }
            }

            return players;
        }

    }

}
