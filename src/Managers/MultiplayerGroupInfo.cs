/*
 * Builds the team grouping of the players in the current custom game room. ConnectedGroup pairs
 * each map player slot with the room slot at the same index. It hands the resulting connection
 * infos to MapsManager.GetPlayerGroups, which fills its pooled groups list. GetPlayers flattens
 * the groups back into one list.
 */
namespace MW2.Managers {
	using System.Collections.Generic;
	using UnityEngine;
	using ME;
	using static MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result;
	
	public class ConnectedGroup {
		public int playersCount; 
		public MW2.Database.Map.Mode mode;
		public List<PlayersGroup> groups;
		
		public ConnectedGroup(MW2.Database.MapBaseInfo mapInfo, MW2.Database.Map.Mode mode) {
			// The groups list comes from ListPool and is returned in the finalizer. The temporary
			// player list is released as soon as grouping is done.
			groups = ListPool<PlayersGroup>.Get(); 
			
			var players = mapInfo.GetPlayers();
			
			var outMapPlayers = ListPool<MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo>.Get();
			for (int i = 0; i < players.Count; ++i) {
				var slot = CustomGameManager.GetRoom().GetSlot(i);
				
				outMapPlayers.Add(new MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo(slot.userInfo, players[i].player.color, players[i].team));
			}
			
			this.playersCount = players.Count;
			this.mode = mode;
			MapsManager.GetPlayerGroups(mode, outMapPlayers, groups);
			ListPool<MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo>.Release(outMapPlayers);
		}
		
		~ConnectedGroup() {
			ListPool<PlayersGroup>.Release(groups);
		}

		/// <summary>
		/// Appends to outPlayers without clearing it first.
		/// </summary>
		public void GetPlayers(List<MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo> outPlayers) {
		    for (int i = 0; i < this.groups.Count; ++i) {
		        var group = this.groups[i];
		        outPlayers.AddRange(group.players);
            }

        }
	}
	

	public class PlayersGroup {
		public int team = 0;
		public List<MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo> players = new List<MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo>();
		
		public PlayersGroup(MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo info) {
			// A null info is still added, with team 0.
			this.team = info != null ? info.info.team : 0;
			this.Add(info);
		}
		
		public void Add(PlayerConnectionInfo info) {
			this.players.Add(info);
		}
	}
}
