using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;

namespace MW2.Managers.Multiplayer
{
	public partial class MultiplayerManager
	{
		/// <summary>
		/// Data of one matching: what the client asks for (Parameters), what the server or the
		/// emulator answers (Result) and the changes a custom room host sends (CustomUpdate).
		/// </summary>
		public static class Matching
		{
			/// <summary>
			/// Matcher values as they travel in Parameters.matcher (see BattleType).
			/// </summary>
			public static class Type
			{
				public const byte Rating = (byte)BattleType.Rating;
				public const byte WorldClassic2x2 = (byte)BattleType.Unranked2x2;
			}

			public class Parameters
			{
				public class Map
				{
					public int id;
				}

				/// <summary>
				/// The hero one local player brings into the match.
				/// </summary>
				public class HeroInfo
				{
					public long userId;
					public int heroClientId;
					public int heroLevel;
					public int heroSkinIndex;
					public int heroSkinBuildingIndex;

					public HeroInfo()
					{
					}

					public HeroInfo(IProfile profile, int heroClientId)
					{
						this.userId = profile.serverUserId;
						this.heroClientId = heroClientId;
						var hero = profile.GetHeroItem(heroClientId);
						this.heroLevel = hero != null ? hero.level : 1;
						this.heroSkinIndex = profile.GetSkinIndex(heroClientId);
						this.heroSkinBuildingIndex = profile.GetSkinBuildingIndex(heroClientId);
					}
				}

				public byte matcher;
				public int mapId;
				public Map[] maps;
				public byte mode = (byte)Database.Map.Mode.Any;
				public byte winMode = (byte)ModType.Any;
				public int conditions;
				public string group;
				public int playersCount;
				public long roomId;
				public string customInvitedUserId;

				public bool emulator;
				public bool real;
				public bool botClient;
				public byte aiComplexity;
				public bool withoutGameplayTimeout;
				public bool withoutMatchingTimeout;

				public List<HeroInfo> heroInfos = new List<HeroInfo>();
				public int heroClientId;
				public int heroLevel;
				public int heroSkinIndex;
				public int heroSkinBuildingIndex;

				public BotFriendInfo[] aiBots;
				public Database.HeroInfo aiHero;
				public int aiHeroLevel;

				/// <summary>
				/// Called by the result screen after a victory; the argument continues the flow.
				/// </summary>
				public Action<Action> onVictory;
				public Action onDefeat;

				/// <summary>
				/// A new request carries the heroes of this client's players (the server, a room
				/// join and the choice of a game server read them), once a player is signed in.
				/// </summary>
				public Parameters()
				{
					var platform = SocialUtils.GetActive();
					var profiles = platform != null ? platform.GetLocalProfiles() : null;
					if (profiles != null && profiles.Count > 0 && profiles[0] != null) this.FillHeroInfos(profiles);
				}

				/// <summary>
				/// A campaign map: played against bots on this machine, without a countdown.
				/// </summary>
				public Parameters FillForCampaign()
				{
					this.FillForLocalMatch();
					this.matcher = (byte)BattleType.Unknown;
					return this;
				}

				/// <summary>
				/// A local match against bots (skirmish): no server is involved.
				/// </summary>
				public Parameters FillForLocalMatch()
				{
					this.emulator = true;
					this.real = false;
					this.matcher = (byte)BattleType.Unknown;
					this.mapId = 0;
					this.playersCount = 0;
					this.conditions = 0;
					this.withoutMatchingTimeout = true;
					this.FillHeroInfos(SocialUtils.GetActive().GetLocalProfiles());
					return this;
				}

				/// <summary>
				/// A match on the game server; the settings board decides whether it is emulated.
				/// </summary>
				public Parameters FillForRatingMatch()
				{
					var board = BaseManager<NetworkManager>.instance.board;
					this.emulator = board.inEmulator;
					this.real = board.realMatch;
					this.group = UsersManager.context.group;
					this.mapId = 0;
					this.conditions = 0;
					this.withoutGameplayTimeout = false;
					this.withoutMatchingTimeout = false;
					this.SetMode(Database.Map.Mode.Any);
					this.SetWinMode(ModType.Any);
					this.FillHeroFromProfile(SocialUtils.GetActive().GetLocalProfile(0));
					return this;
				}

				/// <summary>
				/// One hero entry per local profile: the first one always, the others when signed in.
				/// </summary>
				public void FillHeroInfos(List<ILocalProfile> profiles)
				{
					this.heroInfos = new List<HeroInfo>();
					for (var i = 0; i < profiles.Count; ++i)
					{
						var profile = profiles[i];
						if (profile == null || (i > 0 && profile.isActive == false)) continue;
						this.heroInfos.Add(new HeroInfo(profile, profile.heroClientId));
					}

					if (this.heroInfos.Count > 0)
					{
						this.SetHero(this.heroInfos[0]);
					}
				}

				public void FillHeroFromProfile(IProfile profile)
				{
					this.FillHeroFromProfile(profile, profile.heroClientId);
				}

				/// <summary>
				/// Sets the profile's hero as the match hero and as its entry in heroInfos.
				/// </summary>
				public void FillHeroFromProfile(IProfile profile, int heroClientId)
				{
					var hero = new HeroInfo(profile, heroClientId);
					if (this.heroInfos == null)
					{
						this.heroInfos = new List<HeroInfo>();
					}

					var index = this.heroInfos.FindIndex(x => x.userId == hero.userId);
					if (index >= 0)
					{
						this.heroInfos[index] = hero;
					}
					else
					{
						this.heroInfos.Insert(0, hero);
					}

					this.SetHero(hero);
				}

				private void SetHero(HeroInfo hero)
				{
					this.heroClientId = hero.heroClientId;
					this.heroLevel = hero.heroLevel;
					this.heroSkinIndex = hero.heroSkinIndex;
					this.heroSkinBuildingIndex = hero.heroSkinBuildingIndex;
				}

				public Database.Map.Mode GetMode()
				{
					return (Database.Map.Mode)this.mode;
				}

				public void SetMode(Database.Map.Mode mode)
				{
					this.mode = (byte)mode;
				}

				public ModType GetWinMode()
				{
					return (ModType)this.winMode;
				}

				public void SetWinMode(ModType winMode)
				{
					this.winMode = (byte)winMode;
				}

				public void RemoveWinMode(ModType winMode)
				{
					this.winMode = (byte)(this.winMode & ~(byte)winMode);
				}

				public AIComplexity GetAIComplexity()
				{
					return (AIComplexity)this.aiComplexity;
				}

				public void SetAIComplexity(AIComplexity complexity)
				{
					this.aiComplexity = (byte)complexity;
				}

				/// <summary>
				/// True when this client plays its seats with bots for the server.
				/// </summary>
				public bool GetBotServer()
				{
					return this.botClient;
				}

				public void CopyFrom(Parameters other)
				{
					if (other == null) return;

					this.matcher = other.matcher;
					this.mapId = other.mapId;
					this.maps = other.maps;
					this.mode = other.mode;
					this.winMode = other.winMode;
					this.conditions = other.conditions;
					this.group = other.group;
					this.playersCount = other.playersCount;
					this.roomId = other.roomId;
					this.customInvitedUserId = other.customInvitedUserId;
					this.emulator = other.emulator;
					this.real = other.real;
					this.botClient = other.botClient;
					this.aiComplexity = other.aiComplexity;
					this.withoutGameplayTimeout = other.withoutGameplayTimeout;
					this.withoutMatchingTimeout = other.withoutMatchingTimeout;
					this.heroInfos = other.heroInfos == null ? null : new List<HeroInfo>(other.heroInfos);
					this.heroClientId = other.heroClientId;
					this.heroLevel = other.heroLevel;
					this.heroSkinIndex = other.heroSkinIndex;
					this.heroSkinBuildingIndex = other.heroSkinBuildingIndex;
					this.aiBots = other.aiBots;
					this.aiHero = other.aiHero;
					this.aiHeroLevel = other.aiHeroLevel;
					this.onVictory = other.onVictory;
					this.onDefeat = other.onDefeat;
				}
			}

			public class Result
			{
				public class PlayerConnectionInfo
				{
					public class UserInfo
					{
						public long id;
						public string name;
						public int avatarIndex;
						public int avatarBorderIndex;
						/// <summary>
						/// Above zero for a player of this client; -1 for a bot.
						/// </summary>
						public int messageChannelIdx;
						public byte aiComplexity;
						public ProfileResponseTO.HeroClientTO hero = new ProfileResponseTO.HeroClientTO();

						public UserInfo()
						{
						}

						public UserInfo(IProfile profile, int heroClientId, int heroLevel, int skinIndex, int skinBuildingIndex)
						{
							this.id = profile.serverUserId;
							this.name = profile.userName;
							this.avatarIndex = profile.avatarIndex;
							this.avatarBorderIndex = profile.avatarBorderIndex;
							this.hero.clientId = heroClientId;
							this.hero.level = heroLevel;
							this.hero.skinIndex = skinIndex;
							this.hero.skinBuildingIndex = skinBuildingIndex;
						}

						public UserInfo(IBotProfile bot, int heroClientId, int heroLevel)
							: this(bot, heroClientId, heroLevel, 0, 0)
						{
							this.messageChannelIdx = -1;
							this.aiComplexity = (byte)bot.aiComplexity;
						}
					}

					public class PlayerInfo
					{
						public byte color;
						public byte team;

						public PlayerInfo()
						{
						}

						public PlayerInfo(RaceInfo.PlayerColor color, Database.Map.Team team)
						{
							this.color = (byte)color;
							this.team = (byte)team;
						}

						public RaceInfo.PlayerColor GetColor()
						{
							return (RaceInfo.PlayerColor)this.color;
						}
					}

					/// <summary>
					/// Custom room data of a slot.
					/// </summary>
					public class CustomInfo
					{
						public long invitedUserId;
						public string invitedUsername;
						public int invitedAvatarIndex;
						public int invitedAvatarBorderIndex;
						public bool isReady;
					}

					public UserInfo user;
					public PlayerInfo info;
					public CustomInfo custom = new CustomInfo();
					public bool isBot;

					public PlayerConnectionInfo()
					{
					}

					public PlayerConnectionInfo(UserInfo user, RaceInfo.PlayerColor color, Database.Map.Team team)
					{
						this.user = user;
						this.info = new PlayerInfo(color, team);
						this.isBot = user != null && user.messageChannelIdx < 0;
					}

					public AIComplexity GetAIComplexity()
					{
						return this.user != null ? (AIComplexity)this.user.aiComplexity : AIComplexity.Any;
					}
				}

				public class SpectatorConnectionInfo
				{
					public long id;
					public string name;
				}

				public int mapId;
				public long roomId;
				public BattleType matcher;
				public Database.Map.Mode mode;
				public ModType winMode;
				public int players;
				public PlayerConnectionInfo[] connectedPlayers = new PlayerConnectionInfo[0];
				public SpectatorConnectionInfo[] spectators = new SpectatorConnectionInfo[0];

				[NonSerialized]
				public List<PlayersGroup> groups = new List<PlayersGroup>();

				public Result()
				{
				}

				/// <summary>
				/// The players of a played match, for its replay.
				/// </summary>
				public Result(HistoryListTO.HistoryItem historyItem)
				{
					this.mapId = historyItem.mapId;
					this.roomId = historyItem.matchId;
					this.matcher = (BattleType)historyItem.matcher;
					this.mode = (Database.Map.Mode)historyItem.mode;
					this.winMode = (ModType)historyItem.winMode;

					var items = historyItem.players ?? new HistoryListTO.HistoryItem.Player[0];
					this.connectedPlayers = items.Select(x => new PlayerConnectionInfo
					{
						user = new PlayerConnectionInfo.UserInfo
						{
							id = x.userInfo != null ? x.userInfo.userId : 0L,
							name = x.userInfo != null ? x.userInfo.name : null,
							avatarIndex = x.userInfo != null ? x.userInfo.avatarIndex : 0,
							avatarBorderIndex = x.userInfo != null ? x.userInfo.avatarBorderIndex : 0,
							hero = new ProfileResponseTO.HeroClientTO
							{
								clientId = x.heroClientId,
								level = x.heroLevel,
								skinIndex = x.skinIndex,
								skinBuildingIndex = x.skinBuildingIndex,
							},
						},
						info = x.playerInfo ?? new PlayerConnectionInfo.PlayerInfo(),
					}).ToArray();
					this.players = this.connectedPlayers.Length;
				}
			}

			/// <summary>
			/// Changes of a custom room that its host sends in one update.
			/// </summary>
			public class CustomUpdate
			{
				public class Map
				{
					public int mapId;
					public byte mode;
					public byte winMode;
				}

				public class SlotSwap
				{
					public int idx1;
					public int idx2;
				}

				public class SlotInvite
				{
					public int idx;
					public bool isBot;
					public long invitedUserId;
					public string invitedUsername;
					public string invitedCustomUserId;
					public Result.PlayerConnectionInfo.UserInfo userInfo;
				}

				public class SlotDrop
				{
					public int idx;
				}

				public Map map;
				public SlotSwap swap;
				public SlotInvite invite;
				public SlotDrop drop;
			}
		}

		/// <summary>
		/// Every player has loaded the map; the battle starts at startTime (server time, ms).
		/// </summary>
		public class LoadedTO : ModelTO
		{
			public long startTime;
		}

		/// <summary>
		/// Loading progress of the players of the match.
		/// </summary>
		public class ProgressTO : ModelTO
		{
			public class Item
			{
				public long userId;
				public float value;
				public bool connected;
			}

			public Item[] items = new Item[0];
		}

		/// <summary>
		/// The server found the state hashes differ; warnLevel is a RestoreStateAction.
		/// </summary>
		public class SyncFail : ModelTO
		{
			public enum RestoreStateAction : byte
			{
				RestoreLight = 0,
				RestoreRewind = 1,
				Reconnect = 2,
				CloseGame = 3,
			}

			public int warnLevel;
			public long reconnectTick;
		}

		/// <summary>
		/// Answer to room requests (create, join, spectate, rejoin) and to a reconnect; error is
		/// empty on success.
		/// </summary>
		public class RoomTO : ModelTO
		{
			public string roomId;
			public string error;
		}
	}
}
