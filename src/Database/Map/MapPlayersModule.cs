/*
 * Stores a map's player slots. Each slot references player, bot, race and hero assets through
 * ResourceAuto fields and also holds a team, a UI corner and per-complexity AI settings. GetList
 * returns a new list that shares the stored entries, so callers can add, remove or reorder items
 * without changing the module's own list. Merge combines a base list with overrides keyed by the
 * player's clientId. MapBaseInfo.GetPlayers uses both to lay a map's local players over its source
 * players.
 */
using MW2.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database.Map
{
	public class MapPlayersModule : MapModuleBase
	{
		public List<PlayerInfo> players = new List<PlayerInfo>();

		public List<MapPlayersModule.PlayerInfo> GetList()
		{
			return this.players.ToList();
		}


		/// <summary>
		/// Walks basePlayers in order. For each one it takes the first override with the same
		/// player clientId, or else keeps the base entry, so the result always has
		/// basePlayers.Count entries. Overrides that match no base entry are dropped. Neither list
		/// may be null. Example: base [A(1), B(2)] and overrides [B'(2), C(3)] give [A, B'].
		/// </summary>
		public static List<MapPlayersModule.PlayerInfo> Merge(List<MapPlayersModule.PlayerInfo> basePlayers, List<MapPlayersModule.PlayerInfo> playersOverride)
		{
			var result = new List<MapPlayersModule.PlayerInfo>();
			foreach (var basePlayer in basePlayers)
			{
				var foundedPlayer = playersOverride.FirstOrDefault(x => x.player.clientId == basePlayer.player.clientId);
				if (foundedPlayer != null)
				{
					result.Add(foundedPlayer);
				}
				else
				{
					result.Add(basePlayer);
				}
			}

			return result;
		}

		[Serializable]
		public class PlayerComplexityInfo
		{
			public ResourceAuto aiComplexityInfoResource;

			public AIComplexityInfo aiComplexityInfo
			{
				get { return this.aiComplexityInfoResource.GetDirectRef<AIComplexityInfo>(); }
				set { this.aiComplexityInfoResource.resourceObject = value; }
			}

			public AIComplexity aiComplexity;
		}

		[Serializable]
		public class PlayerInfo
		{
			public ResourceAuto playerResource;
			public MW2.Database.PlayerInfo player
			{
				get { return this.playerResource.GetDirectRef<MW2.Database.PlayerInfo>(); }
				set { this.playerResource.resourceObject = value; }
			}

			public ResourceAuto botInfoResources;
			public BotFriendInfo botInfo
			{
				get { return this.botInfoResources.GetDirectRef<BotFriendInfo>(); }
				set { this.botInfoResources.resourceObject = value; }
			}

			public ResourceAuto raceResources;
			public RaceInfo race
			{
				get { return this.raceResources.GetDirectRef<RaceInfo>(); }
				set { this.raceResources.resourceObject = value; }
			}

			public ResourceAuto heroResources;
			public HeroInfo hero
			{
				get { return this.heroResources.GetDirectRef<HeroInfo>(); }
				set { this.heroResources.resourceObject = value; }
			}

			public Team team;
			public bool botOnly;
			public UICorner uiCorner;

            [Header("AI")]
			public PlayerComplexityInfo easyComplexityInfo;
			public PlayerComplexityInfo normalComplexityInfo;
			public PlayerComplexityInfo hardComplexityInfo;
			public PlayerComplexityInfo expertComplexityInfo;

			/// <summary>
			/// Maps each of the four known complexities to its slot. Any other value picks one of
			/// the four slots at random, with an index from 0 to 3.
			/// </summary>
			public PlayerComplexityInfo GetComplexityInfo(AIComplexity complexity)
			{
				switch (complexity)
				{
					case AIComplexity.Easy:
						return this.easyComplexityInfo;
					case AIComplexity.Normal:
						return this.normalComplexityInfo;
					case AIComplexity.Hard:
						return this.hardComplexityInfo;
					case AIComplexity.Expert:
						return this.expertComplexityInfo;
					default:
						var list = new PlayerComplexityInfo[]{this.easyComplexityInfo, this.normalComplexityInfo, this.hardComplexityInfo, this.expertComplexityInfo};
						return list[UnityEngine.Random.Range(0, list.Length)];
				}
			}
		}
	}
}
