/*
 * Builds and owns the battle's Player objects: one per map player slot, matched to a connected
 * player by color, plus a neutral and a spectator placed after them. Loading picks each slot's
 * race and AI settings, then chains race loading, skin atlas generation and hero loading before
 * handing control back to the base loader. CacheLinks then marks local players and splits players
 * into teams, and OnLoadEnd builds the index cache that lookups use. Afterwards the module ticks
 * and updates the players, answers relation queries by battle mode and restores player values from
 * saved state.
 */
namespace MW2.Gameplay.Modules {

    using Assets.Scripts.ProfilerTools;
	using MW2.Database;
	using static MW2.Database.EnergySkills.Modificators.PointsHypnosis;
	using MW2.Database.Managers;
	using MW2.Database.Map;
	using MW2.Gameplay.Modules.AI;
	using MW2.Gameplay.Modules.Gameplay;
	using MW2.Gameplay.Modules.Units;
	using MW2.Gameplay.Scene;
	using MW2.Managers;
	using MW2.Managers.Input;
	using MW2.Managers.Multiplayer;
	using static MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result;
	using MW2.Managers.SocialPlatforms;
	using MW2.UI.Gameplay.Gameplay;
	using Serialization;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Flow;

	[Serializable]
	public class PlayersModule : ModuleBase {

		/// <summary>
		/// Relation filters checked by CompareMyRelations. Enemies leaves out the neutral player,
		/// while EnemiesAndNeutral keeps it.
		/// </summary>
		public enum PlayersFilter : byte {

			All,
			Me,
			AlliesAndMe,
			Allies,
			Enemies,
			Neutral,
			EnemiesAndNeutral
		}

		public SpectatorConnectionInfo connectedSpectator;
		public PlayerConnectionInfo[] connectedPlayers;
		/// <summary>
		/// Maps Player.index to a position in allPlayers. CreateCache fills it, and GetByIndex uses
		/// a linear search while it is empty.
		/// </summary>
		private Cache playerIndexToArrayIndex = new Cache();

		/// <summary>
		/// Positions of the active connections inside connectedPlayers, found with Array.IndexOf in
		/// the constructor. CacheLinks turns them back into connection objects.
		/// </summary>
		public int[] activePlayerIndices;

		/// <summary>
		/// Skipped by serialization, so CacheLinks rebuilds it from activePlayerIndices.
		/// </summary>
		[SerializationSkip]
		private PlayerConnectionInfo[] activePlayers;
		/// <summary>
		/// Optional per-player-index override consulted by IsMy and CheckForMe before real
		/// ownership is checked. A null entry means no override for that index.
		/// </summary>
		private Func<bool>[] isMeCheck;
		/// <summary>
		/// Lazy backing store for localPlayers. OnUnload resets it to null so the list is rebuilt
		/// for the next battle.
		/// </summary>
		private Player[] _localPlayers;
		/// <summary>
		/// Positions inside localPlayers rather than player indices. All three start at zero.
		/// </summary>
		private int firstLocalPlayerIndex;
		private int mouseOwnerIndex;
		private int touchOwnerIndex;
		private List<Player> joystickPlayers;

		public PlayersModule(Battle battle, GameplayComponent root, PlayerConnectionInfo[] connectedPlayers, SpectatorConnectionInfo spectator, PlayerConnectionInfo[] activePlayers) : base(battle, root) {
			
			this.connectedPlayers = connectedPlayers;
			this.connectedSpectator = spectator;
			this.activePlayerIndices = new int[0];

			// With no active players the indices stay empty, and activePlayers stays null until
			// CacheLinks runs.
			if (activePlayers.Length != 0) {

				this.activePlayers = activePlayers.ToArray();
				this.activePlayerIndices = activePlayers.Select((x) => Array.IndexOf(this.connectedPlayers, x)).ToArray();

				// On a bot server every active connection is flagged as a bot.
				if (battle.matchingParameters.GetBotServer() == true) {
					for (int length = 0; length < this.activePlayers.Length; ++length) {
						this.activePlayers[length].isBot = true;
					}
				}
			}
		}

		public override ModuleGroup group { get { return ModuleGroup.Gameplay; } }

		public override int GetLoadingFrames() {

			return 100;

		}

		public override void OnLoadBegin(Action callback) {

			// With n map slots, state and arrays get n + 2 entries: slots at 0..n-1, neutral at n,
			// spectator at n+1. For 4 slots that is 6 entries.
			var pointInfos = battle.map.players.GetList();
			var activePlayersCount = pointInfos.Count();
			battle.currentState.players.Allocate(activePlayersCount + 1 + 1);
			this.LoadingRegisterIterations(activePlayersCount + 1 + 1);

			// Placeholder of n slots. CacheLinks replaces it with the non-neutral players.
			this.players = new Player[activePlayersCount];
			// Entries start null, so IsMy falls back to real ownership unless CheckDebuteWriting
			// or SetCheckForMeMethod fills them.
			this.isMeCheck = new Func<bool>[activePlayersCount + 1 + 1];

			this.allPlayers = new Player[activePlayersCount + 1 + 1];
			this.LoadingRegisterIterations(activePlayersCount);

			int i;

			for (i = 0; i < activePlayersCount; ++i) {

				var localCopy = pointInfos[i];

				// Each slot is matched to the first connected player whose color equals the slot
				// color.
				var userInfo = this.connectedPlayers.FirstOrDefault(info => localCopy.player.color == info.info.GetColor());
				if (userInfo == null) {

					GameLog.LogError(string.Format("Player was not found with color: {0}", localCopy.player.color), null);

				}
				var playerInfo = localCopy.player;

				// Override the hero if it is needed
				if (localCopy.hero != null) {
					userInfo.user.hero.clientId = localCopy.hero.clientId;
				}
				// The slot's own race wins. Otherwise the race comes from the hero info looked up
				// by client id and level.
				var race = (localCopy.race != null ? localCopy.race : HeroesManager.GetInfo(userInfo.user.hero.clientId, userInfo.user.hero.level).race);
				AIComplexityInfo aiInfo = null;
				// In campaign, skirmish, or when a fixed AI complexity is set, the slot's
				// complexity info is used. If it is missing (converts to false), a random info of
				// the map's algorithm at that complexity is tried, then one at any complexity.
				// Otherwise the first info matching the connection's own complexity is taken.
				if (CampaignManager.IsActive() == true || CampaignManager.IsSkirmishActive() == true || battle.matchingParameters.GetAIComplexity() != AIComplexity.Any) {
					
					var aiComplexity = battle.matchingParameters.GetAIComplexity();
					var playerComplexity = localCopy.GetComplexityInfo(aiComplexity);
					aiInfo = playerComplexity.aiComplexityInfo;
					if (aiInfo == false) {
						var map = Battle.current.map;
						var mapPreferences = map.preferences;
						aiInfo = AIManager.GetRandomInfo(mapPreferences.aiAlgorithm, playerComplexity.aiComplexity);
					}

					if (aiInfo == false) {
						aiInfo = AIManager.GetRandomInfo(Battle.current.map.preferences.aiAlgorithm, AIComplexity.Any);
					}
					
				} else {

					aiInfo = AIManager.GetFirst(Battle.current.map.preferences.aiAlgorithm, userInfo.GetAIComplexity());

				}

				// The player's index equals its slot position i.
				var player = new Player(this.battle, i, userInfo.user, playerInfo, race, localCopy.team, userInfo.isBot, aiInfo);
				this.allPlayers[i] = player;

				player.RegisterNetworkObject(NetworkGroup.Players);

				// Register completion
				this.LoadingCompleteIteration();

			}

			// The spectator gets a cloned copy of the neutral PlayerInfo. This keeps the two
			// players' info objects distinct, so GetByInfo can tell them apart.
			var neutralPlayer = DatabaseManager.GetFilteredFirst<PlayerInfo>(p => p.isNeutral == true);
			var spectatorPlayer = GameObject.Instantiate(neutralPlayer);
			// After the loop i equals n, so the neutral takes index n and the spectator n + 1.
			this.neutral = new Player(this.battle, i, null, neutralPlayer, this.battle.map.preferences.neutralRace, Team.None, false, null);
			this.spectator = new Player(this.battle, i + 1, null, spectatorPlayer, this.battle.map.preferences.neutralRace, Team.None, false, null);
			this.allPlayers[i] = this.neutral;
			this.allPlayers[i + 1] = this.spectator;
			this.neutral.RegisterNetworkObject(NetworkGroup.Players);

			// Must run after allPlayers is fully filled, because it looks players up by info and
			// team. CheckDebuteWriting needs isMeCheck already allocated.
			this.CacheLinks();
			this.CheckDebuteWriting();

			var heroesInfo = this.allPlayers.Where(x => x.heroInfo != null).Select(x => x.heroInfo).Distinct();
			var stopwatch = Stopwatch.StartNew();

			var modulePlayers = this.allPlayers;
			var allHeroes = heroesInfo.ToList();
			// As used here, each player's race loads one after another first. Then the skin atlas
			// is compiled, heroes load in sequence, every hero gets OnLoadLate, and only then does
			// base.OnLoadBegin receive the loader callback.
			ME.Utilities.CallInSequence(() => {
				
				this.CompileTexture(() => {

					this.LoadingCompleteIteration();
					UnityEngine.Debug.LogFormat("All HEROES [{0}]", string.Concat(allHeroes.Select(x => ((UnityEngine.Object)x).name + " | ").ToArray()));
					ME.Utilities.CallInSequence<HeroInfo>(() => {

						foreach (var item in allHeroes) {
							item.OnLoadLate();
						}
						
						base.OnLoadBegin(callback);

					}, allHeroes, (item, c) => {
						
						item.OnLoad(c);

					}, false);

				});

			}, (player, c) => {

				// The race loads with all players, this player's hero, skin indices and color. Its
				// completion counts one loading iteration and advances the sequence.
				player.race.OnLoad(modulePlayers, player.heroInfo, player.skinIndex, player.skinBuildingIndex, player.info.color, () => {

					this.LoadingCompleteIteration();

					c.Invoke();

				});

			}, this.allPlayers);

		}

		/// <summary>
		/// Generates the skin texture asynchronously and sets it as the atlas of the gameplay
		/// screen's render engine before continuing.
		/// </summary>
		private void CompileTexture(System.Action callback) {

			SkinsManager.GenerateTexture((texture) => {

				var window = this.root.GetWindow<GameplayScreen>();
				window.renderEngine.SetAtlas(texture);
				callback.Invoke();

			});

		}

		/// <summary>
		/// When debut writing is on, every override returns true, so IsMy and CheckForMe report
		/// every object as belonging to any actor.
		/// </summary>
		private void CheckDebuteWriting()
        {
			if (DebutPlayer.writeDebut == true)
            {
				for(int i=0; i<isMeCheck.Length; ++i)
                {
					isMeCheck[i] = () => true;
                }
            }
        }

		/// <summary>
		/// Skins are cleaned and every player unloaded before references are dropped.
		/// </summary>
		public override void OnUnload(Action callback) {
			SkinsManager.Clean();
			for (int i = 0; i < this.allPlayers.Length; ++i) {

				this.allPlayers[i].Unload();

			}

			this._localPlayers = null;

			this.allPlayers = null;
			this.players = null;
			this.connectedPlayers = null;
			this.activePlayerIndices = null;
			this.activePlayers = null;
			this.neutral = null;
			this.team1 = null;
			this.team2 = null;
			this.team3 = null;
			this.team4 = null;

			base.OnUnload(callback);
			
		}

		/// <summary>
		/// Runs after CacheLinks, so late init and the index cache see the final players array. The
		/// PlayStation pad color follows the first local player.
		/// </summary>
		public override void OnLoadEnd() {
			base.OnLoadEnd();
			foreach (var player in this.players) {

				player.OnLateInit();

			}

			this.CreateCache();

			if (PSNManager.initialized == true) {
				PSNManager.SetPadColor(this.firstLocalPlayer.GetBackgroundColor());
			}

		}

		/// <summary>
		/// Only entries of players are ticked, so the neutral player never advances.
		/// </summary>
		public override void AdvanceTick(float deltaTime) {

			for (int i = 0, cnt = this.players.Length; i < cnt; ++i) {

				var p = this.players[i];
				p.AdvanceTick(deltaTime);

			}
			
		}

		/// <summary>
		/// With a connected spectator, only the spectator is local. Otherwise each active
		/// connection marks as local the map player whose slot has its color and is not bot-only.
		/// </summary>
		private void CacheLinks() {

			if (this.connectedSpectator != null) {
				
				this.spectator.isLocal = true;

			} else {
				this.activePlayers = this.activePlayerIndices.Select(x => this.connectedPlayers[x]).ToArray();
				for (int index = 0; index < this.activePlayers.Length; ++index) {

					var myPlayer = this.activePlayers[index];
					var playerInfo = BaseManager<MapsManager>.instance.GetPlayerFirst(this.battle.map, p => p.botOnly == false && p.player.color == myPlayer.info.GetColor());
					var player = this.GetByInfo(playerInfo);

					player.isLocal = true;

				}
			}

			this.players = this.allPlayers.Where(p => p.info.isNeutral == false).ToArray();
			this.neutral = this.allPlayers.FirstOrDefault(p => p.info.isNeutral == true);

			// Four fixed teams. Players with Team.None, such as the neutral and spectator, belong
			// to none of them.
			this.teams = new Player[4][];
			this.teams[0] = this.team1 = this.GetByTeam(Team.Team1);
			this.teams[1] = this.team2 = this.GetByTeam(Team.Team2);
			this.teams[2] = this.team3 = this.GetByTeam(Team.Team3);
			this.teams[3] = this.team4 = this.GetByTeam(Team.Team4);
			
		}

		public Player[] allPlayers { get; private set; }
		public Player[] players { get; private set; }
		/// <summary>
		/// Returns false on the first miss or when there are no local players. LocalPlayersAll and
		/// PlayersAll below also return false on an empty list.
		/// </summary>
		public bool LocalPlayersAny(Func<Player, bool> func) {

			for (int i = 0; i < this.localPlayers.Length; ++i) {

				if (func.Invoke(this.localPlayers[i]) == true) {

					return true;

				}

			}

			return false;

		}

		public bool PlayersAny(Func<Player, bool> func) {

			for (int i = 0; i < this.players.Length; ++i) {

				if (func.Invoke(this.players[i]) == true) {

					return true;

				}

			}

			return false;

		}

		public bool LocalPlayersAll(Func<Player, bool> func) {

			if (this.localPlayers.Length == 0) return false;

			for (int i = 0; i < this.localPlayers.Length; ++i) {

				if (func.Invoke(this.localPlayers[i]) == false) {

					return false;

				}

			}

			return true;

		}

		public bool PlayersAll(Func<Player, bool> func) {

			if (this.players.Length == 0) return false;

			for (int i = 0; i < this.players.Length; ++i) {

				if (func.Invoke(this.players[i]) == false) {

					return false;

				}

			}

			return true;

		}

		public Player neutral { get; private set; }
		/// <summary>
		/// Returns null without caching while allPlayers is missing or any slot is still unfilled,
		/// so calls made during loading retry later. Once built, each local player gets its
		/// position through SetLocalIndex.
		/// </summary>
		public Player[] localPlayers {

			get
			{

				if (this._localPlayers != null) return this._localPlayers;

				if (this.allPlayers == null || this.allPlayers.Any(x => x == null) == true) return null;

				this._localPlayers = this.allPlayers.Where(x => x.isLocalNotBot == true).ToArray();

				for (int i = 0; i < this._localPlayers.Length; ++i)
				{

					this._localPlayers[i].SetLocalIndex(i);

				}

				return this._localPlayers;
			}

		}

		public Player firstLocalPlayer {
			
			get { return this.localPlayers[this.firstLocalPlayerIndex]; }
			private set { this.firstLocalPlayerIndex = Array.IndexOf(this.localPlayers, value); }

		}

		public Player mouseOwner {
			
			// Both owners return null while the local list is not ready.
			get { return this.localPlayers != null ? this.localPlayers[this.mouseOwnerIndex] : null; }
			private set { this.mouseOwnerIndex = Array.IndexOf(this.localPlayers, value); }

		}

		public Player touchOwner {
			
			get { return this.localPlayers != null ? this.localPlayers[this.touchOwnerIndex] : null; }
			private set { this.touchOwnerIndex = Array.IndexOf(this.localPlayers, value); }

		}

		/// <summary>
		/// The joystick mapping is built once and cached. Without a custom room it is the local
		/// players in order. For a local spectator it returns null and caches nothing. Otherwise
		/// each mapper link gets a slot that stays null when both ids are negative or no local
		/// player has that user id. For example, links [u1, (-1,-1), u2] give [p1, null, p2].
		/// Out-of-range indices return null.
		/// </summary>
		public Player GetLocalPlayerByJoystickIndex(int index) {

			if (this.joystickPlayers != null) {
				
				return index < this.joystickPlayers.Count ? this.joystickPlayers[index] : null;

			}

			if (this.localPlayers == null) return null;

			var room = CustomGameManager.GetRoom();
			if (room == null) {

				this.joystickPlayers = this.localPlayers.ToList();
				return index < this.joystickPlayers.Count ? this.joystickPlayers[index] : null;

			}

			var spectators = MultiplayerManager.GetMatchingResult().spectators;
			if (spectators != null && spectators.Any(x => x.id == (long)SocialUtils.GetActive().GetLocalProfile(0).serverUserId) == true) {
				
				return null;

			}

			var mapper = room.joystickPlayerChannelMapper;

			this.joystickPlayers = new List<Player>();
			for (int i = 0; i < mapper.linksCount; ++i) {
				
				this.joystickPlayers.Add(null);
				
				var userId = mapper.GetUserIdByIndex(i);
				var channelId = mapper.GetUserChannelIdxByIndex(i);
				
				if (userId < 0 && channelId < 0) continue;
				
				var player = this.localPlayers.FirstOrDefault(x => x.userInfo.id == userId);
				if (player == null) continue;
				
				this.joystickPlayers[i] = player;
				
			}

			return index < this.joystickPlayers.Count ? this.joystickPlayers[index] : null;

		}

		public Player spectator { get; private set; }

		public Player[] team1 { get; private set; }
		public Player[] team2 { get; private set; }
		public Player[] team3 { get; private set; }
		public Player[] team4 { get; private set; }

		public Player[][] teams { get; private set; }

		/// <summary>
		/// Counts as alive if the player owns a point with value of at least 1, a point upgrading
		/// with positive increase time, or a producing building. A non-empty owned unit group also
		/// counts, as does a soul headed to the player that is not marked for destruction.
		/// </summary>
		public bool HasAnyUnit(Player forPlayer) {
			
			var points = this.battle.gameplay.points;
			for (int i = 0; i < points.Count; ++i) {
				
				var pointInfo = points[i];
				if (pointInfo.GetOwner() != forPlayer) continue;
				if (pointInfo.GetValue() >= 1f) return true;
				if (pointInfo.baseModule.IsUpgrading() == true && pointInfo.baseModule.values.upgradeResult.parameters.increaseTime > 0f) return true;
				if (pointInfo.baseModule.buildingInfo.parameters.increaseTime > 0f && pointInfo.houseModule.values.productionSpeedCoefficient > 0f) return true;
				
			}

			for (UnitGroup group = this.battle.units.groups.first; group != null; group = group.next) {
				
				if (group.count <= 0) continue;
				if (!group.HasOwner(forPlayer)) continue;
				return true;

			}
			
			var souls = this.battle.units.souls;
			for (int i = 0; i < souls.Count; ++i) {

				var soul = souls[i];
				if (soul.needToDestroy == true) continue;
				if (soul.targetOwner != forPlayer) continue;
				return true;

			}

			return false;

		}

		/// <summary>
		/// Replaces the overrides with one array sized to the current battle's players, holding the
		/// same delegate at every index.
		/// </summary>
		public void SetCheckForMeMethod(Func<bool> isMeCheckMethid) {
			this.isMeCheck = new Func<bool>[Battle.current.players.allPlayers.Length];
			for (int i = 0; i < isMeCheck.Length; i++) {
				this.isMeCheck[i] = isMeCheckMethid;
			}
		}

		public bool CheckForMe(Player actor) {
			return this.isMeCheck != null && this.isMeCheck[actor.index] != null && this.isMeCheck[actor.index]() == true;
		}

		/// <summary>
		/// In COOP this is the first other non-neutral player on the same team. In every other
		/// case, including no teammate, it is the neutral player.
		/// </summary>
		public Player GetAlly(Player toPlayer) {
			var mode = this.battle.parameters.common.mode;
			if (mode == Mode.COOP) {

				var player = this.allPlayers.FirstOrDefault(item => {
					return item != toPlayer && item != this.neutral && item.team == toPlayer.team;
				});

				if (player != null) {
					return player;
				}
				
			}

			return this.neutral;
		}

		public bool InAllianceWithAnyLocalPlayer(Player player) {
			for (int i = 0; i < this.localPlayers.Length; ++i) {
				if (this.InAlliance(player, this.localPlayers[i])) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Two neutral-info players are always allied. In COOP, players are allied when they share
		/// the same team other than None. In other modes a player is allied only with itself. For
		/// example, two non-neutral players with Team.None are never allied.
		/// </summary>
		public bool InAlliance(Player player1, Player player2) {

			if (player1 == null || player2 == null) {

				return false;

			}

			if (player1.info.isNeutral == true && player2.info.isNeutral == true) {

				return true;

			}

			var mode = this.battle.parameters.common.mode;
			if (mode == Mode.COOP) {

				return (player1.team != Team.None && player2.team != Team.None && player1.team == player2.team);

			}

			return player1.index == player2.index;

		}

		/// <summary>
		/// FFA counts living players. COOP counts teams with at least one living non-neutral
		/// member, so teams [dead, alive] and [dead] give 1. Other modes give 0.
		/// </summary>
		public int GetAliveTeamsCount() {

			var mode = this.battle.parameters.common.mode;
			var aliveTeams = 0;
			if (mode == Mode.FFA) {

				for (int i = 0; i < this.players.Length; i++) {
					if (this.players[i].dead == false) {
						aliveTeams++;
					}
				}

				
			} else if (mode == Mode.COOP) {

				for (int i = 0; i < this.teams.Length; i++) {
					for (int j = 0; j < this.teams[i].Length; j++) {
						var teamMember = this.teams[i][j];
						if (teamMember == this.neutral) {
							continue;
						}

						if (teamMember.dead == false) {
							aliveTeams++;
							break;
						}
					}
				}
				
			}

			return aliveTeams;
		}

		/// <summary>
		/// In FFA the list holds only the player itself. In COOP it holds teammates without the
		/// player. Other modes return null.
		/// </summary>
		public List<Player> GetAllies(Player toPlayer) {

			var mode = this.battle.parameters.common.mode;
			if (mode == Mode.COOP) {

				return this.players.Where(item => {
					return item != toPlayer && item.team == toPlayer.team;
				}).ToList();

			}

			if (mode == Mode.FFA) {

				return new List<Player> {toPlayer};

			}

			return null;
		}

		/// <summary>
		/// Built from players, so the neutral is never an enemy here. Modes other than COOP and FFA
		/// return null.
		/// </summary>
		public List<Player> GetEnemies(Player toPlayer) {

			var mode = this.battle.parameters.common.mode;
			if (mode == Mode.COOP) {

				return this.players.Where(item => {
					return item != toPlayer && item.team != toPlayer.team;
				}).ToList();

			}

			if (mode == Mode.FFA) {

				return this.players.Where(item => {
					return item != toPlayer;
				}).ToList();

			}

			return null;
		}
		
		public void CreateCache() {

			this.playerIndexToArrayIndex.Fill(this.allPlayers, (p, i) => p.index, (p, i) => i);

		}

		public Player GetByColor(RaceInfo.PlayerColor playerColor) {
			
			return this.allPlayers.FirstOrDefault((p) => p.info.color == playerColor);

		}

		/// <summary>
		/// -1 means no player. The editor and an unbuilt cache both use a linear search, and
		/// otherwise the cached array position is used.
		/// </summary>
		public Player GetByIndex(int index) {

			if (index == -1) {
				return null;
			}

			if (battle.HasMode(Battle.Mode.Editor) == true) {
				return this.allPlayers.FirstOrDefault((p) => p.index == index);
			} 
			if (this.playerIndexToArrayIndex.IsEmpty() == true) {

				return this.allPlayers.FirstOrDefault((p) => p.index == index);

			}
			
			return this.allPlayers[(int)this.playerIndexToArrayIndex.GetValue(index)];

		}

		public Player GetByInfo(PlayerInfo info) {
			
			return this.allPlayers.FirstOrDefault((p) => p.info == info);

		}

		/// <summary>
		/// An override decides alone and ignores the object. Without one, ownership decides.
		/// </summary>
		public bool IsMy(Player actor, SceneObjectInfo obj) {

			if (this.isMeCheck != null && this.isMeCheck[actor.index] != null) {
				
				return this.isMeCheck[actor.index].Invoke();

			}

			return obj.GetOwner() == actor;

		}

		public bool IsMy(Player actor, SceneObject obj) {

			if (this.isMeCheck != null && this.isMeCheck[actor.index] != null) {
				
				return this.isMeCheck[actor.index].Invoke();

			}

			// A point also counts as the actor's when it carries a modificator the actor owns.
			var point = obj.info as PointInfo;
			if (point != null && point.HasAnyModificator<Modificator>(x => x.owner == actor) == true) return true;
			return obj.info.GetOwner() == actor;

		}

		public Player[] GetByTeam(Team team) {
			
			return this.allPlayers.Where((p) => p.team == team).ToArray();

		}

		/// <summary>
		/// True when there are no local players, unlike LocalPlayersAll, which returns false in
		/// that case.
		/// </summary>
		public bool CompareMyRelationsToAllLocal(Player playerTo, PlayersFilter relations) {
			for (int i = 0; i < this.localPlayers.Length; i++) {
				var player = this.localPlayers[i];
				if (this.CompareMyRelations(player, playerTo, relations) == false) {
					return false;
				}
			}
			
			return true;
		}

		public bool CompareMyRelationsToAnyLocal(Player playerTo, PlayersFilter relations) {
			for (int i = 0; i < this.localPlayers.Length; i++) {
				var player = this.localPlayers[i];
				if (this.CompareMyRelations(player, playerTo, relations) == true) {
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Example: in COOP with player on Team1 and playerTo the neutral player, Enemies gives
		/// false but EnemiesAndNeutral gives true, since Team.None is never allied.
		/// </summary>
		public bool CompareMyRelations(Player player, Player playerTo, PlayersFilter relations) {

			if (player == null || playerTo == null) {

				return false;

			}

			switch (relations) {

				case PlayersFilter.All: return true;
				case PlayersFilter.Me: return playerTo == player;
				case PlayersFilter.Allies: return player != playerTo && this.InAlliance(player, playerTo);
				case PlayersFilter.AlliesAndMe: return this.InAlliance(player, playerTo);
				// These rules test the relation of playerTo, not player, for Neutral and Enemies.
				case PlayersFilter.Enemies: return this.neutral != playerTo && this.InAlliance(player, playerTo) == false;
				case PlayersFilter.EnemiesAndNeutral: return this.InAlliance(player, playerTo) == false;
				case PlayersFilter.Neutral: return this.neutral == playerTo;

			}

			return false;

		}

		/// <summary>
		/// Saved entry i is treated as the player with index i, and unknown indices are skipped.
		/// Per-player RestoreState runs only after all values are copied.
		/// </summary>
		public void RestoreState(BattleState.Players playersState) {

			for (int i = 0; i < playersState.list.Length; ++i) {

				var playerState = playersState.list[i];
				var player = this.GetByIndex(i);
				if (player == null) continue;

				player.values.CopyFrom(playerState.values);

			}
			for (int i = 0; i < this.players.Length; ++i) {

				var p = this.players[i];
				if (p == null) continue;

				p.RestoreState();

			}

		}

		/// <summary>
		/// Covers allPlayers, so the neutral and spectator are included.
		/// </summary>
		public void ClearSkillEffects() {
			foreach (var player in this.allPlayers) {
				player.RemoveVisualEffects();
			}
		}

		public override void OnRestart() {

			base.OnRestart();

			for (int i = 0; i < this.players.Length; ++i) {

				this.players[i].Reset();

			}

		}

		/// <summary>
		/// Compares the color index with the player's color cast to a byte. An unmatched index is
		/// ignored.
		/// </summary>
		public void OnPlayerDisconnectedFromServer(int colorIndex) {
			var player = this.players.FirstOrDefault(x => colorIndex == (byte) x.info.color);
			if (player == null) {
				return;
			}
			
			player.hasBeenDisconnected = true;
		}

		/// <summary>
		/// Only entries of players are updated, after the base update.
		/// </summary>
		public override void Update(float deltaTime) {

			base.Update(deltaTime);
			
			for (int i = 0, cnt = this.players.Length; i < cnt; ++i) {
				
				var p = this.players[i];
				p.Update(deltaTime);

			}

		}
	}

}
