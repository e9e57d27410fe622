using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MW2.Database;
using MW2.Database.Map;
using MW2.Gameplay;
using MW2.ServerApi;
using MW2.Managers.SocialPlatforms;
using HistoryItem = MW2.ServerApi.HistoryListTO.HistoryItem;

namespace MW2.Managers.Multiplayer
{
	/// <summary>
	/// Matching, custom rooms and the running match. A local battle (campaign, skirmish, bots:
	/// parameters.emulator) is answered here at once; otherwise every request goes over the
	/// TcpConnector to the game server as a Message (function name, payload) and the answers come
	/// back through ProcessMessage. Payloads are JSON of the TO classes, or plain invariant text
	/// for single values; messages of one local player carry its channel as Message.idx.
	///
	/// Client to server: Connect (token), Ping (PingTO), Match (MatchTO), Ready, Progress (value),
	/// Loaded, RPC (packed packages, hex), StateData (StateDataTO), EndGame (HistoryItem),
	/// CustomCreate / CustomJoin (MatchTO), CustomJoinLocalPlayer (LocalPlayerTO), CustomUpdate
	/// (Matching.CustomUpdate), CustomUpdateHero (hero id), CustomUpdateReady (true/false),
	/// InviteSpectator (SpectatorInviteTO), Spectate (match id), RejoinRoom, Reconnect (ReconnectTO).
	/// Server to client: Connect (empty or error), Ping (PingTO, server time in ms), MatchUpdate and
	/// MatchComplete (Matching.Result), Ready, Progress (ProgressTO), Loaded (LoadedTO), RPC, Sync
	/// (tick), SyncFail (SyncFail), Victory, GameClose, PlayerDisconnected (color index), SkillUsed,
	/// SkillReverted, EndGame (EndGameResultTO), Room (RoomTO), RoomUpdate (Matching.Result),
	/// CustomJoinLocalPlayer (LocalPlayerTO), Reconnect (RoomTO). "Int.onDisconnect" is posted by
	/// the TcpConnector itself when the connection fails or drops.
	/// </summary>
	public partial class MultiplayerManager : BaseManager<MultiplayerManager>
	{
		public class MatchTO : ModelTO
		{
			public int matcher;
			public int mapId;
			public int[] maps;
			public int mode;
			public int winMode;
			public int conditions;
			public string group;
			public int playersCount;
			public long roomId;
			public string customInvitedUserId;
			public Matching.Parameters.HeroInfo[] heroInfos;

			public MatchTO()
			{
			}

			public MatchTO(Matching.Parameters parameters)
			{
				this.matcher = parameters.matcher;
				this.mapId = parameters.mapId;
				this.maps = parameters.maps == null ? new int[0] : parameters.maps.Select(x => x.id).ToArray();
				this.mode = parameters.mode;
				this.winMode = parameters.winMode;
				this.conditions = parameters.conditions;
				this.group = parameters.group;
				this.playersCount = parameters.playersCount;
				this.roomId = parameters.roomId;
				this.customInvitedUserId = parameters.customInvitedUserId;
				this.heroInfos = parameters.heroInfos == null ? new Matching.Parameters.HeroInfo[0] : parameters.heroInfos.ToArray();
			}
		}

		public class StateDataTO : ModelTO
		{
			public long tick;
			public int hash;
		}

		public class EndGameResultTO : ModelTO
		{
			public Battle.BattleDropTO drop;
			public HistoryItem history;
		}

		/// <summary>
		/// A local player joining a custom room: the request gives user and slot, the answer the
		/// channel given to the player (or an error).
		/// </summary>
		public class LocalPlayerTO : ModelTO
		{
			public long userId;
			public int slot;
			public int channelIdx;
			public string error;
		}

		public static string lastConnectedHost;
		public static int lastConnectedPort;

		public Matching.Parameters lastMatchingParameters;

		private TcpConnector tcp;
		private bool connected;
		private Action onConnected;
		private Action onConnectionLost;
		private Action onDisconnectFromServer;

		private Matching.Result matchingResult = new Matching.Result();
		private Action<Matching.Result> onMatchUpdate;
		private Action onMatchComplete;
		private Action<Matching.Result> onReady;

		private Action<ProgressTO> onProgress;
		private Action<LoadedTO> onLoaded;
		private Action<long> onSetLoaded;
		private LoadedTO loaded;

		private Action<int> onVictory;
		private Action onGameClose;
		private Action<int> onPlayerDisconnected;
		private Action<long> onSync;
		private Action<SyncFail> onSyncFail;
		private Action<Player> onSkillUsed;
		private Action<Player> onSkillReverted;
		private Action<Battle.BattleDropTO> onBattleDrop;
		private Action<HistoryItem> onHistory;

		private Action<RoomTO> onRoom;
		private Action<IResponse> onRoomFailed;
		private Action<Matching.Result> onRoomUpdate;
		private Action<Matching.Result> onRoomMatched;
		private Action<RoomTO> onReconnect;
		private int localPlayerController = -1;

		private readonly Queue<KeyValuePair<long, Action<long, long>>> pings = new Queue<KeyValuePair<long, Action<long, long>>>();

		private TcpConnector connector
		{
			get
			{
				if (this.tcp == null)
				{
					this.tcp = this.gameObject.AddComponent<TcpConnector>();
				}
				return this.tcp;
			}
		}

		/// <summary>
		/// The connection is closed with the manager, so its writer thread ends.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			if (this.tcp != null) this.tcp.Close();
		}

		#region Connection

		/// <summary>
		/// onConnected runs once the server has accepted the token; onDisconnected when the
		/// connection fails or drops later. An emulated match connects at once.
		/// </summary>
		public static void Connect(string host, int port, Matching.Parameters parameters, Action onConnected, Action onDisconnected)
		{
			var manager = instance;
			manager.lastMatchingParameters = parameters;
			lastConnectedHost = host;
			lastConnectedPort = port;
			manager.connected = false;
			manager.onConnectionLost = onDisconnected;

			if (parameters.emulator == true)
			{
				manager.onConnected = null;
				if (onConnected != null) onConnected();
				return;
			}

			manager.onConnected = onConnected;
			manager.connector.Connect(host, port);
		}

		public static void TryReconnect(string host, int port, Matching.Parameters parameters, Action onConnected, Action onFailed)
		{
			Connect(host, port, parameters, onConnected, onFailed);
		}

		/// <summary>
		/// Leaves the server on purpose: no disconnect callback runs.
		/// </summary>
		public static void Disconnect(Action callback, bool noCheck = false)
		{
			var manager = instance;
			manager.connected = false;
			manager.onConnected = null;
			manager.onConnectionLost = null;
			manager.pings.Clear();
			manager.connector.Close(noCheck, callback);
		}

		/// <summary>
		/// Drops the connection as a network failure would.
		/// </summary>
		public static void DebugDisconnect()
		{
			instance.connector.Disconnect();
		}

		public static bool IsConnected()
		{
			return instance != null && instance.connected == true;
		}

		/// <summary>
		/// True unless the current matching goes to the game server.
		/// </summary>
		public static bool IsEmulator()
		{
			var parameters = instance.lastMatchingParameters;
			return parameters == null || parameters.emulator == true;
		}

		/// <summary>
		/// Forgets the matching and every callback of the last match.
		/// </summary>
		public static void CleanUp()
		{
			var manager = instance;
			manager.matchingResult = new Matching.Result();
			manager.onMatchUpdate = null;
			manager.onMatchComplete = null;
			manager.onReady = null;
			manager.onProgress = null;
			manager.onLoaded = null;
			manager.onSetLoaded = null;
			manager.loaded = null;
			manager.onVictory = null;
			manager.onGameClose = null;
			manager.onPlayerDisconnected = null;
			manager.onSync = null;
			manager.onSyncFail = null;
			manager.onBattleDrop = null;
			manager.onHistory = null;
			manager.onRoom = null;
			manager.onRoomFailed = null;
			manager.onRoomUpdate = null;
			manager.onRoomMatched = null;
			manager.onReconnect = null;
			manager.localPlayerController = -1;
		}

		public static void SetOnDisconnectFromServer(Action callback)
		{
			instance.onDisconnectFromServer = callback;
		}

		/// <summary>
		/// The server answers with its time; the callback gets the sent local time and that time.
		/// </summary>
		public static void Ping(long clientTime, long battleTick, Action<long, long> callback)
		{
			var manager = instance;
			if (manager.connected == false) return;

			manager.pings.Enqueue(new KeyValuePair<long, Action<long, long>>(clientTime, callback));
			manager.Send("Ping", JSON.Serialize(new PingTO { ms = clientTime, tick = (int)battleTick }));
		}

		public static long DateTimeToJavaTimeStamp(DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime() - Network.TimeSyncCore.Jan1st1970).TotalMilliseconds;
		}

		#endregion

		#region Matching

		/// <summary>
		/// onUpdate gets each state of the matching, onComplete runs when the players are found
		/// (GetMatchingResult then holds them). An emulated match is made from the map's players
		/// and bots.
		/// </summary>
		public static void Match(Matching.Parameters parameters, Action<Matching.Result> onUpdate, Action onComplete)
		{
			var manager = instance;
			manager.lastMatchingParameters = parameters;
			manager.loaded = null;
			manager.onSetLoaded = null;

			if (parameters.emulator == false)
			{
				manager.onMatchUpdate = onUpdate;
				manager.onMatchComplete = onComplete;
				manager.Send("Match", JSON.Serialize(new MatchTO(parameters)));
				return;
			}

			// A custom room already holds its players, as the host put them in the slots.
			var room = CustomGameManager.GetRoom();
			if (room != null && room.matchingResult != null)
			{
				manager.matchingResult = room.matchingResult;
				if (onUpdate != null) onUpdate(room.matchingResult);
				if (onComplete != null) onComplete();
				return;
			}

			var mapId = parameters.mapId;
			if (mapId <= 0 && parameters.maps != null && parameters.maps.Length > 0)
			{
				mapId = parameters.maps[UnityEngine.Random.Range(0, parameters.maps.Length)].id;
			}

			Action<MapBaseInfo> onMap = map =>
			{
				var result = new Matching.Result();
				result.mapId = mapId;
				result.matcher = (BattleType)parameters.matcher;

				if (map != null)
				{
					// "Any" is narrowed to what the map offers, FFA first.
					var modes = parameters.GetMode() & map.preferences.modes;
					result.mode = (modes & Mode.FFA) != 0 ? Mode.FFA : ((modes & Mode.COOP) != 0 ? Mode.COOP : map.preferences.modes);
					var winMode = parameters.GetWinMode() & map.preferences.gameMode;
					result.winMode = winMode != 0 ? winMode : map.preferences.gameMode;

					var players = map.players.GetList();
					result.connectedPlayers = FillByDefault(parameters, players, new Matching.Result.PlayerConnectionInfo[players.Count]);
				}
				else
				{
					result.mode = parameters.GetMode();
					result.winMode = parameters.GetWinMode();
				}

				result.players = result.connectedPlayers.Length;
				manager.matchingResult = result;

				if (onUpdate != null) onUpdate(result);
				if (onComplete != null) onComplete();
			};

			MapsManager.instance.LoadMap(mapId, onMap, () => onMap(null), parameters.GetAIComplexity());
		}

		/// <summary>
		/// Seats the local players (one per hero in heroInfos, with channels 1, 2, ...) on the map
		/// points that are not for bots only, and bots on the other points.
		/// </summary>
		public static Matching.Result.PlayerConnectionInfo[] FillByDefault(Matching.Parameters parameters, List<MapPlayersModule.PlayerInfo> players, Matching.Result.PlayerConnectionInfo[] connectedPlayers)
		{
			var heroes = parameters.heroInfos ?? new List<Matching.Parameters.HeroInfo>();
			var profiles = SocialUtils.GetActive().GetLocalProfiles();
			var human = 0;
			var bot = 0;

			for (var i = 0; i < players.Count && i < connectedPlayers.Length; ++i)
			{
				var slot = players[i];
				Matching.Result.PlayerConnectionInfo.UserInfo user;

				if (slot.botOnly == false && human < heroes.Count)
				{
					var hero = heroes[human];
					var profile = profiles.FirstOrDefault(x => x != null && x.serverUserId == hero.userId) ?? SocialUtils.GetActive().GetLocalProfile(human);
					user = new Matching.Result.PlayerConnectionInfo.UserInfo(profile, hero.heroClientId, hero.heroLevel, hero.heroSkinIndex, hero.heroSkinBuildingIndex);
					user.messageChannelIdx = ++human;
				}
				else
				{
					var botInfo = slot.botInfo;
					if (botInfo == null && parameters.aiBots != null && parameters.aiBots.Length > 0)
					{
						botInfo = parameters.aiBots[bot % parameters.aiBots.Length];
					}
					++bot;

					var heroInfo = slot.hero != null ? slot.hero : parameters.aiHero;
					var heroLevel = parameters.aiHero != null && heroInfo == parameters.aiHero ? parameters.aiHeroLevel : 1;
					var profile = (IBotProfile)UsersManager.GetGeneratedBotInfo(botInfo, heroInfo, heroLevel);
					user = UsersManager.GetGeneratedBotInfo(profile, profile.heroClientId, heroLevel);
				}

				connectedPlayers[i] = new Matching.Result.PlayerConnectionInfo(user, slot.player.color, slot.team);
			}

			return connectedPlayers;
		}

		public static Matching.Result GetMatchingResult()
		{
			return instance.matchingResult;
		}

		public static void SetMatchingResult(Matching.Result result)
		{
			instance.matchingResult = result;
		}

		public static void SetCustomLastMatchingParameters(Matching.Parameters parameters)
		{
			instance.lastMatchingParameters = parameters;
		}

		/// <summary>
		/// Tells the server this client is ready to load; the callback runs when the match goes on.
		/// </summary>
		public static void Ready(Action<Matching.Result> callback)
		{
			var manager = instance;
			if (IsEmulator() == true)
			{
				if (callback != null) callback(manager.matchingResult);
				return;
			}

			manager.onReady = callback;
			manager.Send("Ready", string.Empty);
		}

		public static void SubscribeProgressReceived(Action<ProgressTO> onProgress, Action<LoadedTO> onLoaded)
		{
			instance.onProgress = onProgress;
			instance.onLoaded = onLoaded;
		}

		/// <summary>
		/// Reports this client's loading progress; loaded is set with the final report.
		/// </summary>
		public static void SetProgress(float value, bool loaded)
		{
			var manager = instance;
			if (IsEmulator() == false)
			{
				manager.Send("Progress", value.ToString(CultureInfo.InvariantCulture));
				if (loaded == true) manager.Send("Loaded", string.Empty);
				return;
			}

			if (manager.onProgress != null)
			{
				var progress = new ProgressTO();
				progress.items = manager.matchingResult.connectedPlayers
					.Where(x => x != null && x.user != null)
					.Select(x => new ProgressTO.Item { userId = x.user.id, value = value, connected = true })
					.ToArray();
				manager.onProgress(progress);
			}

			if (loaded == true)
			{
				manager.OnLoaded(new LoadedTO { startTime = GetLocalStartTime() });
			}
		}

		/// <summary>
		/// Gives the battle's start time: at once in an emulated match, otherwise when the server
		/// reports every player loaded.
		/// </summary>
		public static void SetLoaded(Action<long> callback)
		{
			var manager = instance;
			if (IsEmulator() == true)
			{
				callback(GetLocalStartTime());
			}
			else if (manager.loaded != null)
			{
				callback(manager.loaded.startTime);
			}
			else
			{
				manager.onSetLoaded = callback;
			}
		}

		/// <summary>
		/// True when the server has already reported every player loaded.
		/// </summary>
		public static bool CallSetLoaded(out LoadedTO to)
		{
			to = instance.loaded;
			return to != null;
		}

		private static long GetLocalStartTime()
		{
			var battle = Battle.current;
			return battle != null ? battle.network.GetCurrentTime() : BaseManager<NetworkManager>.instance.timeSyncClient.GetLocalTime();
		}

		private void OnLoaded(LoadedTO to)
		{
			this.loaded = to;

			var setLoaded = this.onSetLoaded;
			this.onSetLoaded = null;
			if (setLoaded != null) setLoaded(to.startTime);

			if (this.onLoaded != null) this.onLoaded(to);
		}

		#endregion

		#region Battle

		public static void SetOnVictory(Action<int> callback)
		{
			instance.onVictory = callback;
		}

		public static void SetOnGameClose(Action callback)
		{
			instance.onGameClose = callback;
		}

		public static void SetOnPlayerDisconnected(Action<int> callback)
		{
			instance.onPlayerDisconnected = callback;
		}

		public static void ResetSetOnPlayerDisconnected()
		{
			instance.onPlayerDisconnected = null;
		}

		/// <summary>
		/// onSync gets the tick whose state hash the server asks for; onSyncFail the server's
		/// verdict when hashes differ.
		/// </summary>
		public static void SetSyncCallbacks(Action<long> onSync, Action<SyncFail> onSyncFail)
		{
			instance.onSync = onSync;
			instance.onSyncFail = onSyncFail;
		}

		public static void SendStateData(long tick, int hash)
		{
			instance.Send("StateData", JSON.Serialize(new StateDataTO { tick = tick, hash = hash }));
		}

		/// <summary>
		/// Hero charges: the server reports a skill use it charged and a use it gave back.
		/// </summary>
		public static void SetSkillCallbacks(Action<Player> onSkillUsed, Action<Player> onSkillReverted)
		{
			instance.onSkillUsed = onSkillUsed;
			instance.onSkillReverted = onSkillReverted;
		}

		internal static void SendRPC(NetworkPackage package)
		{
			var data = new NetworkPackageRawData();
			data.networkPackges = new[] { package };
			instance.Send("RPC", Message.ByteArrayToString(data.Pack()));
		}

		/// <summary>
		/// Reports the end of the match for a local player; onHistory gets the match record (made
		/// here in an emulated match), onDrop the reward of a server match.
		/// </summary>
		public static void EndGame(int channelIdx, Battle.Results results, Action<Battle.BattleDropTO> onDrop, Action<HistoryItem> onHistory)
		{
			var manager = instance;
			var history = new HistoryItem(results);
			history.storageType = HistoryItem.DetectStorageType(IsEmulator());

			if (IsEmulator() == true)
			{
				if (onHistory != null) onHistory(history);
				return;
			}

			manager.onBattleDrop = onDrop;
			manager.onHistory = onHistory;
			manager.Send("EndGame", JSON.Serialize(history), channelIdx);
		}

		/// <summary>
		/// Rejoins the match after a reconnect; the callback gets the server's answer (null in an
		/// emulated match, meaning success).
		/// </summary>
		public static void MatchReconnect(ReconnectTO to, Action<RoomTO> callback)
		{
			var manager = instance;
			if (IsEmulator() == true)
			{
				if (callback != null) callback(null);
				return;
			}

			manager.onReconnect = callback;
			manager.Send("Reconnect", JSON.Serialize(to));
		}

		#endregion

		#region Custom rooms

		public static void CustomCreate(Matching.Parameters parameters, Action<RoomTO> callback, Action<Matching.Result> onUpdate)
		{
			var manager = instance;
			manager.lastMatchingParameters = parameters;
			manager.onRoomUpdate = onUpdate;
			manager.RequestRoom("CustomCreate", JSON.Serialize(new MatchTO(parameters)), callback, null);
		}

		public static void CustomJoin(Matching.Parameters parameters, Action<RoomTO> callback, Action<IResponse> onFailed, Action<Matching.Result> onUpdate)
		{
			var manager = instance;
			manager.lastMatchingParameters = parameters;
			manager.onRoomUpdate = onUpdate;
			manager.RequestRoom("CustomJoin", JSON.Serialize(new MatchTO(parameters)), callback, onFailed);
		}

		/// <summary>
		/// Watches a match; onUpdate gets its room, onMatched the match once it starts.
		/// </summary>
		public static void Spectate(long matchId, Action<RoomTO> callback, Action<Matching.Result> onUpdate, Action<Matching.Result> onMatched)
		{
			var manager = instance;
			manager.onRoomUpdate = onUpdate;
			manager.onRoomMatched = onMatched;
			if (IsEmulator() == true)
			{
				if (callback != null) callback(new RoomTO { error = ErrorCode.NOT_AVAILABLE.ToString() });
				return;
			}

			manager.RequestRoom("Spectate", matchId.ToString(CultureInfo.InvariantCulture), callback, null);
		}

		public static void RejoinRoom(Action<RoomTO> callback, Action<IResponse> onFailed, Action<Matching.Result> onUpdate)
		{
			var manager = instance;
			manager.onRoomUpdate = onUpdate;
			manager.RequestRoom("RejoinRoom", string.Empty, callback, onFailed);
		}

		private void RequestRoom(string func, string msg, Action<RoomTO> callback, Action<IResponse> onFailed)
		{
			if (IsEmulator() == true)
			{
				var parameters = this.lastMatchingParameters;
				if (callback != null) callback(new RoomTO { roomId = parameters != null && string.IsNullOrEmpty(parameters.group) == false ? parameters.group : "0" });
				return;
			}

			this.onRoom = callback;
			this.onRoomFailed = onFailed;
			this.Send(func, msg);
		}

		/// <summary>
		/// Hands a room state to the room's update callback, as if the server had sent it.
		/// </summary>
		public static void RaiseUpdate(Matching.Result result)
		{
			if (instance.onRoomUpdate != null) instance.onRoomUpdate(result);
		}

		public static void CustomUpdate(Matching.CustomUpdate update)
		{
			instance.Send("CustomUpdate", JSON.Serialize(update));
		}

		public static void CustomUpdateHero(int channelIdx, int heroId)
		{
			instance.Send("CustomUpdateHero", heroId.ToString(CultureInfo.InvariantCulture), channelIdx);
		}

		public static void CustomUpdateReady(int channelIdx, bool state)
		{
			instance.Send("CustomUpdateReady", state ? "true" : "false", channelIdx);
		}

		public static void InviteSpectator(SpectatorInviteTO to)
		{
			instance.Send("InviteSpectator", JSON.Serialize(to));
		}

		/// <summary>
		/// Seats the local profile of the controller (pad) in a slot of the current room.
		/// </summary>
		public static void CustomJoinLocalPlayer(int slotIndex, int controller)
		{
			var manager = instance;
			var room = CustomGameManager.GetRoom();
			if (room == null) return;

			var profile = SocialUtils.GetActive().GetLocalProfile(controller);
			room.joystickPlayerChannelMapper.OnLocalPlayerBeginConnecting(controller);

			if (IsEmulator() == false)
			{
				manager.localPlayerController = controller;
				manager.Send("CustomJoinLocalPlayer", JSON.Serialize(new LocalPlayerTO { userId = profile.serverUserId, slot = slotIndex }));
				return;
			}

			// A local profile with no account sits under an id of its own (below zero, as the server seats it) with the first hero.
			var channelIdx = CustomGameManager.GetNextMessageChannelIdx();
			if (profile.serverUserId == 0) SocialUtils.GetActive().GetLocalProfileForEdit(controller).SetServerUserId(-channelIdx);
			var heroClientId = (profile.heroes != null ? profile.heroClientId : HeroesManager.GetItems()[0].info.clientId);
			var hero = (profile.heroes != null ? profile.GetHeroItem(heroClientId) : null);
			var user = new Matching.Result.PlayerConnectionInfo.UserInfo(profile, heroClientId, hero != null ? hero.level : 1, hero != null ? hero.skinIndex : 0, hero != null ? hero.skinBuildingIndex : 0);
			user.messageChannelIdx = channelIdx;
			room.GetSlot(slotIndex).OnInvited(user);
			room.joystickPlayerChannelMapper.OnLocalPlayerConnected(controller, channelIdx, profile.serverUserId);
			room.SetDirty();
		}

		#endregion

		#region Messages

		private void Send(string func, string msg, int idx = 0)
		{
			this.connector.SendData(new Message(idx, func, msg ?? string.Empty));
		}

		public void ProcessMessage(Message message)
		{
			switch (message.func)
			{
				case "Int.onDisconnect":
				{
					this.connected = false;
					this.pings.Clear();
					var lost = this.onConnectionLost;
					this.onConnectionLost = null;
					this.onConnected = null;
					if (lost != null) lost();
					if (this.onDisconnectFromServer != null) this.onDisconnectFromServer();
					break;
				}
				case "Connect":
				{
					if (string.IsNullOrEmpty(message.msg) == false)
					{
						// Refused: handled as a failed connection.
						this.connector.Disconnect();
						break;
					}
					this.connected = true;
					var callback = this.onConnected;
					this.onConnected = null;
					if (callback != null) callback();
					break;
				}
				case "Ping":
				{
					if (this.pings.Count == 0) break;
					var ping = this.pings.Dequeue();
					var to = JSON.Deserialize<PingTO>(message.msg);
					if (to != null && ping.Value != null) ping.Value(ping.Key, to.ms);
					break;
				}
				case "MatchUpdate":
					this.matchingResult = JSON.Deserialize<Matching.Result>(message.msg) ?? this.matchingResult;
					if (this.onMatchUpdate != null) this.onMatchUpdate(this.matchingResult);
					break;
				case "MatchComplete":
				{
					this.matchingResult = JSON.Deserialize<Matching.Result>(message.msg) ?? this.matchingResult;
					var complete = this.onMatchComplete;
					this.onMatchComplete = null;
					this.onMatchUpdate = null;
					if (complete != null) complete();
					if (this.onRoomMatched != null) this.onRoomMatched(this.matchingResult);
					break;
				}
				case "Ready":
				{
					var result = JSON.Deserialize<Matching.Result>(message.msg);
					if (result != null) this.matchingResult = result;
					var callback = this.onReady;
					this.onReady = null;
					if (callback != null) callback(this.matchingResult);
					break;
				}
				case "Progress":
				{
					var progress = JSON.Deserialize<ProgressTO>(message.msg);
					if (progress != null && this.onProgress != null) this.onProgress(progress);
					break;
				}
				case "Loaded":
					this.OnLoaded(JSON.Deserialize<LoadedTO>(message.msg) ?? new LoadedTO());
					break;
				case "RPC":
					this.OnRPC(message.msg);
					break;
				case "Sync":
					if (this.onSync != null) this.onSync(long.Parse(message.msg, CultureInfo.InvariantCulture));
					break;
				case "SyncFail":
				{
					var fail = JSON.Deserialize<SyncFail>(message.msg);
					if (fail != null && this.onSyncFail != null) this.onSyncFail(fail);
					break;
				}
				case "Victory":
					if (this.onVictory != null) this.onVictory(message.idx);
					break;
				case "GameClose":
					if (this.onGameClose != null) this.onGameClose();
					break;
				case "PlayerDisconnected":
					if (this.onPlayerDisconnected != null) this.onPlayerDisconnected(int.Parse(message.msg, CultureInfo.InvariantCulture));
					break;
				case "SkillUsed":
					this.OnSkill(message.idx, this.onSkillUsed);
					break;
				case "SkillReverted":
					this.OnSkill(message.idx, this.onSkillReverted);
					break;
				case "EndGame":
				{
					var result = JSON.Deserialize<EndGameResultTO>(message.msg);
					if (result == null) break;
					if (this.onBattleDrop != null) this.onBattleDrop(result.drop);
					if (result.history != null && this.onHistory != null) this.onHistory(result.history);
					break;
				}
				case "Room":
				{
					var room = JSON.Deserialize<RoomTO>(message.msg) ?? new RoomTO();
					var callback = this.onRoom;
					var failed = this.onRoomFailed;
					this.onRoom = null;
					this.onRoomFailed = null;
					if (string.IsNullOrEmpty(room.error) == false && failed != null)
					{
						failed(new ResponseData<ModelTO> { error = new Error { key = room.error } });
					}
					else if (callback != null)
					{
						callback(room);
					}
					break;
				}
				case "RoomUpdate":
				{
					var result = JSON.Deserialize<Matching.Result>(message.msg);
					if (result != null && this.onRoomUpdate != null) this.onRoomUpdate(result);
					break;
				}
				case "CustomJoinLocalPlayer":
					this.OnLocalPlayerJoined(JSON.Deserialize<LocalPlayerTO>(message.msg));
					break;
				case "Reconnect":
				{
					var callback = this.onReconnect;
					this.onReconnect = null;
					if (callback != null) callback(JSON.Deserialize<RoomTO>(message.msg));
					break;
				}
			}
		}

		/// <summary>
		/// Packages of the other peers go into the events history; late ones rewind the battle.
		/// </summary>
		private void OnRPC(string msg)
		{
			var battle = Battle.current;
			if (battle == null) return;

			var data = new NetworkPackageRawData();
			data.Unpack(Message.StringToByteArray(msg));
			foreach (var package in data.networkPackges)
			{
				package.parameters = NetworkRPC.ExtractParametrs(package.parameters);
				battle.network.AddNetworkPackage(package);
			}
		}

		private void OnSkill(int channelIdx, Action<Player> callback)
		{
			var battle = Battle.current;
			if (battle == null || callback == null) return;

			var player = battle.players.localPlayers.FirstOrDefault(x => x.userInfo != null && x.userInfo.messageChannelIdx == channelIdx) ?? battle.players.firstLocalPlayer;
			if (player != null) callback(player);
		}

		private void OnLocalPlayerJoined(LocalPlayerTO to)
		{
			var controller = this.localPlayerController;
			this.localPlayerController = -1;
			var room = CustomGameManager.GetRoom();
			if (room == null || controller < 0) return;

			if (to == null || string.IsNullOrEmpty(to.error) == false)
			{
				room.joystickPlayerChannelMapper.OnLocalPlayerConnectionFail(controller);
				return;
			}

			// A local profile with no account takes the id the server seated it under (the room's slots are matched by it).
			var profile = SocialUtils.GetActive().GetLocalProfileForEdit(controller);
			if (profile.serverUserId == 0) profile.SetServerUserId(to.userId);
			room.joystickPlayerChannelMapper.OnLocalPlayerConnected(controller, to.channelIdx, to.userId);
		}

		#endregion
	}
}
