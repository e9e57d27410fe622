/*
 * Runs one battle session, from construction through loading, fixed-tick simulation, recovery
 * after a sync failure or reconnect, and teardown. The constructor resolves parameters, players
 * and flags, then builds an ordered module list; every later phase walks that list front to back.
 * Loading chains each module's OnLoadBegin through callbacks, and OnLoadEnd obtains a start time
 * from the editor clock, the replay network module or the multiplayer manager. UpdateTick then
 * switches status to Started at that time and simulates the tick range given by the network module
 * before a per-frame Update. The static current reference, the startGameState and tempState
 * snapshots, and tick and maxTick are shared by simulation, rewinds and reconnects. Defeat,
 * Victory and Quit collect statistics and fire the constructor callbacks, and Destroy and Unload
 * tear the modules down one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using ME;
using MW2.Database;
using MW2.Database.Map;
using MW2.Extensions;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.FogOfWar;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Input;
using MW2.Gameplay.Modules.Mods;
using MW2.Gameplay.Modules.Network;
using MW2.Gameplay.Modules.Routes;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Modules.VisualEffects;
using MW2.Managers;
using MW2.Managers.Console;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using static MW2.Managers.SocialPlatforms.BinData;
using MW2.ServerApi;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Gameplay.Gameplay;
using MW2.UI.Menu;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.Database.Managers;
using HistoryItem = MW2.ServerApi.HistoryListTO.HistoryItem;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.Gameplay
{
	public class Battle
	{
		/// <summary>
		/// Map ids used by RestartRanomMapWithLastMatchingParameters. UnityEngine.Random.Range(0,
		/// Count) with int arguments excludes the upper bound, so every entry can be drawn and the
		/// same map may come up twice in a row.
		/// </summary>
		public static readonly List<int> randomMapList = new List<int>
		{
			3, 203, 204, 214, 218, 220, 222, 228, 235, 238, 240
		};
		/// <summary>
		/// Static, so the index chosen by the last random restart stays set after the battle object
		/// is gone.
		/// </summary>
		public static int lastRandomMapIndex = 0;

		public class BattleDropTO : ModelTO
		{
			public ChestsTO.BaseTO slotChest;
			public int winChestDelta;

			/// <summary>
			/// Reads slotChest.id, so slotChest must be non-null before this is called; only an id
			/// of 0 counts as no slot.
			/// </summary>
			public bool IsNoSlot()
			{
				return slotChest.id == 0;
			}
		}

		/// <summary>
		/// Lifecycle of a battle. The constructor sets Stopped, OnLoadEnd sets WaitingForGameStart,
		/// UpdateTick switches to Started once network time reaches gameStartTime, and Pause keeps
		/// the previous value in oldStatus. Ticks run only in Started.
		/// </summary>
		public enum Status : byte
		{
			Stopped,
			WaitingForGameStart,
			Started,
			Paused,
			Sync,
			City
		}

		/// <summary>
		/// Bit set: every value except Default is a distinct power of two, so modes combine. Replay
		/// | NoHUD is 6, for example. HasMode(Default) is always false and HasNoMode(Default)
		/// always true, because the mask is 0.
		/// </summary>
		public enum Mode : byte
		{
			Default = 0,
			Editor = 1,
			Replay = 2,
			NoHUD = 4,
			MapPreferences = 8,
			Spectator = 16
		}

		[System.Serializable]
		public class Results
		{
			public enum DefeatStatus : byte
			{
				None,
				Lose,
				Surrender,
				Disconnect
			}

			public enum LocalStatus : byte
			{
				None,
				Victory,
				Defeat
			}

			public LocalStatus localStatus;
			public DefeatStatus defeatStatus;
			public long startBattleTime;
			public long endBattleTime;
			public List<PlayerStatistic> matchStatistic = new List<PlayerStatistic>();

			public Results()
			{
			}

			/// <summary>
			/// Rebuilds results from a server history entry. The outcome comes from the entry that
			/// HistoryListUtils.GetMe returns, one PlayerStatistic is added per player in array
			/// order, and defeatStatus stays None.
			/// </summary>
			public Results(HistoryItem historyItem)
			{
				var me = HistoryListUtils.GetMe(historyItem);
				localStatus = me.win ? LocalStatus.Victory : LocalStatus.Defeat;

				matchStatistic = new List<PlayerStatistic>();
				for (var i = 0; i < historyItem.players.Length; ++i)
				{
					matchStatistic.Add(new PlayerStatistic(historyItem.players[i]));
				}

				startBattleTime = historyItem.startBattleTime;
				endBattleTime = historyItem.endBattleTime;
			}

			/// <summary>
			/// Live battles fill both values from network.GetCurrentTime, which this class treats
			/// as milliseconds. UpdateTick sets endBattleTime to 0 at start, so the value is
			/// negative until CollectResults runs.
			/// </summary>
			public long GetTime()
			{
				return endBattleTime - startBattleTime;
			}

			/// <summary>
			/// Resets each statistic in place; the list keeps its entries.
			/// </summary>
			public void Reset()
			{
				foreach (var stat in matchStatistic)
				{
					stat.Reset();
				}
			}
		}

		/// <summary>
		/// The Add order in the constructor is the execution order for loading, unloading, ticks,
		/// per-frame updates, pause changes and start notifications.
		/// </summary>
		public readonly List<IModule> modules = new List<IModule>();
		/// <summary>
		/// One multiplier per ModuleGroup, indexed by the group cast to byte. This assumes the
		/// group values run from 0 to N-1. The constructor sets every entry to 1, and each module's
		/// AdvanceTick receives tickTime times its group's entry.
		/// </summary>
		public readonly float[] timeScales = new float[System.Enum.GetValues(typeof(ModuleBase.ModuleGroup)).Length];

		/// <summary>
		/// Static, raised last in OnBattleStarted, after the modules and BattleStartEvent.
		/// </summary>
		public static System.Action onStarted;
		public Results results;
		/// <summary>
		/// Set by the constructor, reassigned at every simulating UpdateTick, and set to null by
		/// Clear after unloading.
		/// </summary>
		private static Battle _current;

		private Mode mode;

		[System.NonSerialized]
		public EffectsModule effects;

		[System.NonSerialized]
		public ZonesModule zones;

		[System.NonSerialized]
		public MW2.Gameplay.Modules.Gameplay.Module gameplay;

		[System.NonSerialized]
		public MW2.Gameplay.Modules.PlayersModule players;

		public Modules.FogOfWar.Module fow;

		[System.NonSerialized]
		public MW2.Gameplay.Modules.Units.Module units;

		[System.NonSerialized]
		public MoraleModule morale;

		[System.NonSerialized]
		public TimeModule time;

		[System.NonSerialized]
		public Modules.AI.Module ai;

		public TowersModule towers;

		public RandomModule random;

		[System.NonSerialized]
		public Modules.Routes.Module routes;

		[System.NonSerialized]
		public MW2.Gameplay.Modules.Input.Module input;

		[System.NonSerialized]
		public ShadowsModule shadows;

		[System.NonSerialized]
		public DeathsModule deaths;

		[System.NonSerialized]
		public SkillsModule skills;

		[System.NonSerialized]
		public EditorModule editor;

		[System.NonSerialized]
		public MW2.Gameplay.Modules.Network.Module network;

		[System.NonSerialized]
		public ScreenshotsModule screenshots;

		[System.NonSerialized]
		public MW2.Gameplay.Modules.Mods.Module gameMod;

		[System.NonSerialized]
		public EventDelegateModule eventDelegate;

		[System.NonSerialized]
		public MW2.Gameplay.Modules.Environment.Module environment;

		[System.NonSerialized]
		public VisualEffectsModule visualEffects;

		[System.NonSerialized]
		public MultiscreenModule multiscreen;

		/// <summary>
		/// Applies only to the delta passed to per-frame Update calls; the fixed-tick loop uses
		/// timeScales instead.
		/// </summary>
		private float timeScale = 1f;
		/// <summary>
		/// Cleared after its first call in Defeat, so it fires at most once.
		/// </summary>
		private System.Action<int> onVictory;
		/// <summary>
		/// Cleared only when Victory is called with eraseCallback set.
		/// </summary>
		private System.Action<int> onDefeat;
		private System.Action<bool> onQuit;
		private System.Action onReplayComplete;
		private GameplayComponent root;
		private ME.FSREngineRenderer renderEngine;

		public MultiplayerManager.Matching.Result matchingResult;
		public MultiplayerManager.Matching.Parameters _matchingParameters;

		public long lastUpdateTime;
		public long gameStartTime;

		/// <summary>
		/// -1 means no injection. LoadState(true) stores savedStateTick here, and the next
		/// simulating UpdateTick starts from it and then resets it to -1.
		/// </summary>
		private long sourceTickInjection = -1;
		private long tick;
		private BattleFlags currentFlags;
		/// <summary>
		/// Keeps the CloseGame branch of OnSyncFail from forcing a quit more than once.
		/// </summary>
		private bool closeGameBySyncFail;

		/// <summary>
		/// Seconds left before a forced quit while offline during Started; TestLongReconnect resets
		/// it to 15 whenever the battle is online.
		/// </summary>
		private float reconnectTimer;
		/// <summary>
		/// True only while UpdateTick runs its fixed-tick loop.
		/// </summary>
		public bool advanceTick;
		/// <summary>
		/// Fraction of a millisecond that UpdatePauseTime carries between frames.
		/// </summary>
		private float pauseTime;
		private Status oldStatus;
		private long savedStateTick;

		public Battle(System.Action<int> onVictory, System.Action<int> onDefeat, System.Action<bool> onQuit, System.Action onReplayComplete, MapBaseInfo map, GameplayComponent root, ME.FSREngineRenderer renderEngine,
			Mode mode, MultiplayerManager.Matching.Result matchingResult, MultiplayerManager.Matching.Parameters matchingParameters, BattleParametersInfo parameters = null)
		{
			// -1 means no focus-loss tick is recorded. isOffline and RestoreSession treat any
			// value of 0 or more as a pending resume point.
			lastTickAfterFocusLost = -1L;
			ME.WeakReferenceInfo.Register (this);
			// Becomes Battle.current right away and replaces any earlier reference before any
			// module is created.
			current = this;

			this.onQuit = onQuit;
			this.onReplayComplete = onReplayComplete;
			this.mode = mode;
			this.map = map;

			this.root = root;
			this.renderEngine = renderEngine;
			this.root.gameplayScale = 1f;
			status = Status.Stopped;

			// A local default is built when no matching parameters are given. Its emulator flag
			// decides isMultiplayer below, so an emulator session runs as single player.
			if (matchingParameters == null)
			{
				matchingParameters = new MultiplayerManager.Matching.Parameters();
				matchingParameters.emulator = UsersManager.context.inEmulator;
			}

			// The object used here, from the caller or the database default, is written to by the
			// lines that follow.
			this.parameters = parameters ?? DatabaseManager.GetSource<BattleParametersInfo>(db => db.battleParametersDefault);
			this.parameters.common.isMultiplayer = !matchingParameters.emulator;

			// Map preferences, chosen by AI complexity, apply only to single player; multiplayer
			// starts with no flags. Spectator mode adds its two flags in either case.
			var preferences = !this.parameters.common.isMultiplayer ? this.map.preferences.GetBattleFlags(matchingParameters.GetAIComplexity()) : BattleFlags.None;
			if (HasMode(Mode.Spectator))
			{
				preferences |= BattleFlags.ShowAllClouds;
				preferences |= BattleFlags.NoPercentChooser;
			}
			ApplyFlags(preferences);

			results = new Results();
			results.Reset();

			currentState = new BattleState();
			tempState = new BattleState();
			ME.WeakReferenceInfo.Register(currentState);
			ME.WeakReferenceInfo.Register(tempState);

			gameStartTime = 0L;
			tick = 0L;
			for (var i = 0; i < timeScales.Length; ++i)
			{
				timeScales[i] = 1f;
			}

			List<MapPlayersModule.PlayerInfo> list;
			// A missing matching result means a local game. One connection slot is made per map
			// player and filled by MultiplayerManager.FillByDefault.
			if (matchingResult == null)
			{
				list = this.map.players.GetList();

				matchingResult = new MultiplayerManager.Matching.Result();
				matchingResult.groups = new List<PlayersGroup>();
				matchingResult.connectedPlayers = new MultiplayerManager.Matching.Result.PlayerConnectionInfo[list.Count];
				matchingResult.connectedPlayers = MultiplayerManager.FillByDefault(matchingParameters, list, matchingResult.connectedPlayers);
			}

			this.parameters.common.mode = matchingResult.mode;
			this.parameters.common.winMode = matchingResult.winMode;
			// Runtime-adjustable speeds and multipliers are reset to their defaults, whatever the
			// parameters object held before.
			this.parameters.units.speed = this.parameters.units.defaultSpeed;
			this.parameters.buildings.productionSpeedMultiplier = this.parameters.buildings.defaultProductionSpeedMultiplier;
			this.parameters.buildings.productionLimitMultiplier = this.parameters.buildings.defaultProductionLimitMultiplier;
			this.parameters.morale.pointsIncreaseMultiplier = this.parameters.morale.defaultPointsIncreaseMultiplier;
			this.parameters.morale.pointsDecreaseMultiplier = this.parameters.morale.defaultPointsDecreaseMultiplier;

			// Both fields are null at this point, so each ends up holding only the delegate passed
			// in.
			this.onVictory += onVictory;
			this.onDefeat += onDefeat;

			var players = matchingResult.connectedPlayers;
			// The spectator entry whose id matches the first local profile's server user id, or
			// null when there are no spectators.
			var spectator = matchingResult.spectators == null ? null : matchingResult.spectators.FirstOrDefault(x => x.id == SocialUtils.GetActive().GetLocalProfile(0).serverUserId);
			// A connected player counts as active if its message channel index is positive or its
			// user id matches any local profile. If none qualify and the local user is not
			// spectating, the first connected player is used, which requires at least one
			// connected player.
			var activePlayers = matchingResult.connectedPlayers.Where(info => info.user.messageChannelIdx > 0 ||
				SocialUtils.GetActive().GetLocalProfiles().Any(profile => profile.serverUserId == info.user.id)).ToArray();
			if (activePlayers.Length > 0)
			{
			}
			else if (spectator == null)
			{
				activePlayers = new[] { matchingResult.connectedPlayers[0] };
			}

			this.matchingResult = matchingResult;
			this.matchingParameters = matchingParameters;

			ArenaManager.OnBattleCreate(this);

			// This UnloadResourcesModule gets the BeforeBattle tag and goes first in the list; the
			// one added later gets AfterBattle and sits near the end.
			modules.Add(new UnloadResourcesModule(this, root, new[] { AssetBundlesModule.ResourceGroupTag.BeforeBattle }, null));
			modules.Add(morale = new MoraleModule(this, root));
			modules.Add(this.players = new PlayersModule(this, root, players, spectator, activePlayers));
			modules.Add(gameplay = new Modules.Gameplay.Module(this, root));
			modules.Add(units = new Modules.Units.Module(this, root));
			modules.Add(skills = new SkillsModule(this, root));

			modules.Add(network = new Modules.Network.Module(this, root));
			modules.Add(effects = new EffectsModule(this, root));
			modules.Add(time = new TimeModule(this, root));
			modules.Add(ai = new Modules.AI.Module(this, root));
			modules.Add(towers = new TowersModule(this, root).SetAlpha(1f).SetSerializable(true));
			modules.Add(routes = new Modules.Routes.Module(this, root));
			modules.Add(shadows = new ShadowsModule(this, root));
			modules.Add(deaths = new DeathsModule(this, root));
			modules.Add(screenshots = new ScreenshotsModule(this, root));
			modules.Add(gameMod = new Modules.Mods.Module(this, root));
			modules.Add(eventDelegate = new EventDelegateModule(this, root));
			modules.Add(environment = new Modules.Environment.Module(this, this.root));
			modules.Add(visualEffects = new VisualEffectsModule(this, this.root));
			modules.Add(random = new RandomModule(this, root));

			modules.Add(new SleepTimeoutModule(this, root));
			modules.Add(new UnloadResourcesModule(this, root, null, new AssetBundlesModule.ResourceGroupTag[] { AssetBundlesModule.ResourceGroupTag.AfterBattle }));
			// Zones, input, editor and fog of war are added only under their conditions; otherwise
			// their fields stay null. UpdateTick checks fow for null for this reason.
			if (UsersManager.instance.settings.drawTerritories)
			{
				modules.Add(zones = new ZonesModule(this, root));
			}
			modules.Add(multiscreen = new MultiscreenModule(this, root));

			if (HasNoMode(Mode.Replay))
			{
				modules.Add(input = new Modules.Input.Module(this, root));
			}

			if (HasMode(Mode.Editor))
			{
				modules.Add(editor = new EditorModule(this, root));
			}

			if (this.map.preferences.fogOfWar)
			{
				modules.Add(fow = new Modules.FogOfWar.Module(this, root));
			}

			// Seeds the clock so the first UpdateTick measures its delta from construction.
			lastUpdateTime = network.GetCurrentTime();

			ConsoleManager.RegisterBattle(this);

			TasksManager.StartSession();
		}

		public static Battle current
		{
			get
			{
				return _current;
			}
			set
			{
				_current = value;
			}
		}

		/// <summary>
		/// Set by Quit; from then on isOffline reports false.
		/// </summary>
		public bool isQuitCalled { get; private set; }

		public bool isReconnecting { get; private set; }

		public long lastTickAfterFocusLost { get; private set; }

		~Battle()
		{
		}

		public bool noInternet
		{
			get
			{
				return OfflineManager.GetNetworkReachability() == NetworkReachability.NotReachable;
			}
		}

		public bool isUpdating { get; private set; }

		/// <summary>
		/// True only for a multiplayer, non-editor battle before Quit while reconnecting, without
		/// network reachability, or with a focus-loss tick recorded. While it is true, UpdateTick
		/// shows the connection indicator and skips simulation.
		/// </summary>
		public bool isOffline
		{
			get
			{
				if (HasMode(Mode.Editor))
				{
					return false;
				}

				return parameters.common.isMultiplayer && 
					!isQuitCalled && (isReconnecting || noInternet || lastTickAfterFocusLost >= 0L);
			}
		}

		public Status status { get; private set; }

		public MapBaseInfo map { get; private set; }

		public BattleParametersInfo parameters { get; private set; }

		public BattleState currentState { get; private set; }

		public BattleState tempState { get; private set; }

		public BattleState startGameState { get; private set; }

		public static MultiplayerManager.Matching.Parameters lastMatchingParameters { get; set; }

		/// <summary>
		/// The setter also stores a copy in the static lastMatchingParameters, which the restart
		/// methods read after the battle may be gone. The getter returns the live object.
		/// </summary>
		public MultiplayerManager.Matching.Parameters matchingParameters
		{
			get
			{
				return _matchingParameters;
			}
			set
			{
				lastMatchingParameters = new MultiplayerManager.Matching.Parameters();
				lastMatchingParameters.CopyFrom(value);

				_matchingParameters = value;
			}
		}

		/// <summary>
		/// Only ever raised, never reset. After SetTick(0) from a maxTick of 500, isRestoring stays
		/// true for ticks 0 to 500 and turns false at 501.
		/// </summary>
		public long maxTick { get; private set; }

		public void SetStatus(Status status)
		{
			this.status = status;
		}

		public BattleFlags GetFlags()
		{
			return currentFlags;
		}

		/// <summary>
		/// ApplyFlags replaces the flags, AddFlags ORs bits in, and SubtractFlags clears them. Each
		/// pushes the result to the HUD through DoFlags.
		/// </summary>
		public void ApplyFlags(BattleFlags prefs)
		{
			currentFlags = prefs;
			DoFlags();
		}

		public void AddFlags(BattleFlags prefs)
		{
			currentFlags |= prefs;
			DoFlags();
		}

		public void SubtractFlags(BattleFlags prefs)
		{
			currentFlags = currentFlags & ~prefs;
			DoFlags();
		}

		/// <summary>
		/// Does nothing without a root or HUD screen. OnLoadEnd calls it again, so flags set in the
		/// constructor reach the HUD once it exists.
		/// </summary>
		public void DoFlags()
		{
			if (GetRoot() != null && GetRoot().hudScreen != null)
			{
				GetRoot().hudScreen.ApplyBattleFlags(currentFlags);
			}
		}

		/// <summary>
		/// Under the async loader, local players surrender and take a Disconnect defeat. The match
		/// is then disconnected, the gameplay screen unloads and quits to the menu, and the waiting
		/// screen opens with the static lastMatchingParameters. When changeMap is true, a random
		/// map from randomMapList is picked first.
		/// </summary>
		public void RestartRanomMapWithLastMatchingParameters(bool changeMap = true)
		{
			WindowSystem.ShowAsyncLoader(() =>
			{
				if (current != null)
				{
					// Every local player surrenders before any Defeat call. Because Defeat clears
					// onDefeat after its first call, only the first player's defeat reaches the
					// callback.
					var localPlayers = current.players.localPlayers;
					foreach (var localPlayer in localPlayers)
						localPlayer.Surrender();
					foreach (var localPlayer in localPlayers)
						current.Defeat(localPlayer.userInfo.messageChannelIdx, Results.DefeatStatus.Disconnect);
				}

				var gameplayScreen = WindowSystem.FindOpened<GameplayScreen>();
				MultiplayerManager.Disconnect(() =>
				{
					gameplayScreen.UnloadPre(() =>
					{
						gameplayScreen.UnloadPost();
					});
					gameplayScreen.QuitToMenu(showWarSpirits: false, clientType: MultiplayerCustomTab.ClientType.None, callback: () =>
					{
						gameplayScreen.Hide();
						WindowSystem.HideAsyncLoader();
						if (changeMap)
						{
							lastRandomMapIndex = UnityEngine.Random.Range(0, randomMapList.Count);
							lastMatchingParameters.mapId = randomMapList[lastRandomMapIndex];
						}
						WindowSystem.Show<WaitingScreen>(lastMatchingParameters);
					});
				}, true);
			});
		}

		/// <summary>
		/// Closes everything, shows the default windows and reopens the waiting screen with the
		/// static lastMatchingParameters.
		/// </summary>
		public void RestartWithLastMatchingParameters()
		{
			GameManager.CloseAll(() =>
			{
				WindowSystem.ShowDefault();
				WindowSystem.Show<WaitingScreen>(lastMatchingParameters);
			});
		}

		/// <summary>
		/// Unloads modules strictly in sequence: each OnUnload receives a continuation that starts
		/// the next one. After the last module, the map is unloaded, pools are cleared, current is
		/// set to null, BattleEndEvent is sent and callback runs. If a module never calls its
		/// continuation, the chain stops there.
		/// </summary>
		public void Unload(System.Action callback, bool isEditor)
		{
			ConsoleManager.RegisterBattle(null);

			var modules = this.modules;
			var action = default(System.Action<int>);
			action = (index) =>
			{
				var nextAction = new System.Action(() =>
				{
					++index;
					if (index >= modules.Count)
					{
						MapsManager.instance.UnloadMap(map, isEditor);
						Clear();

						WindowSystem.SendManualEvent(new BattleEndEvent());

						callback();
						// Drops the self-referencing delegate once the chain has finished.
						action = null;
					}
					else
					{
						action(index);
					}
				});

				try
				{
					modules[index].OnUnload(nextAction);
				}
				catch (System.Exception)
				{
					nextAction();
				}
			};
			action(0);
		}

		/// <summary>
		/// Clears the list pools and the extension pool, then sets the static current reference to
		/// null.
		/// </summary>
		private void Clear()
		{
			ME.ListPoolBase.Destroy();
			MW2.Extensions.Pool.Clear();

			current = null;
		}

		public bool ContainsFlag(BattleFlags flag)
		{
			return currentFlags.ContainsMask(flag);
		}

		public bool HasNoMode(Mode mode)
		{
			return (this.mode & mode) == 0;
		}

		public bool HasMode(Mode mode)
		{
			return (this.mode & mode) != 0;
		}

		/// <summary>
		/// Bitwise tests on the ModType win-mode mask, in the same way as the Mode checks above.
		/// </summary>
		public bool HasNoWinMode(ModType mode)
		{
			return (parameters.common.winMode & mode) == 0;
		}

		public bool HasWinMode(ModType mode)
		{
			return (parameters.common.winMode & mode) != 0;
		}

		public GameplayComponent GetRoot()
		{
			return root;
		}

		/// <summary>
		/// Returns -1 when the module is not in the list.
		/// </summary>
		public int GetModuleIndex(IModule module)
		{
			return modules.IndexOf(module);
		}

		public IModule GetModule(int index)
		{
			return modules[index];
		}

		/// <summary>
		/// Returns the first module in list order that is assignable to T, or default when there is
		/// none, which is the case for optional modules that were not added.
		/// </summary>
		public T GetModule<T>() where T : IModule
		{
			return modules.OfType<T>().FirstOrDefault();
		}

		public void GetModule<T>(out T module) where T : IModule
		{
			module = this.GetModule<T>();
		}

		public ME.FSREngineRenderer GetRender()
		{
			return this.renderEngine;
		}

		/// <summary>
		/// Battle time in seconds is the tick count times the tick length; for example, tick 200
		/// with a 0.05 s tick gives 10 s.
		/// </summary>
		public float GetBattleTime()
		{
			return tick * network.GetTickTime();
		}

		public long GetTick()
		{
			return tick;
		}

		/// <summary>
		/// Raises maxTick when needed but never lowers it, so rewinding to an earlier tick makes
		/// isRestoring true.
		/// </summary>
		public void SetTick(long tick)
		{
			this.tick = tick;
			RecalcMaxTick();
		}

		private void RecalcMaxTick()
		{
			if (maxTick < tick) maxTick = tick;
		}


		public bool isRestoring
		{
			get
			{
				return tick <= maxTick;
			}
		}

		public bool isRestoringByAsync { get; private set; }

		/// <summary>
		/// Static teardown. With no current battle, callback runs immediately. Otherwise tweens
		/// tagged with the battle are removed from both tweener instances, and the sync callbacks
		/// set in OnBattleVisible are cleared before Unload.
		/// </summary>
		public static void Destroy(System.Action callback)
		{
			if (current == null)
			{
				callback();
				return;
			}

			TweenerGlobal.instance.removeTweens(current);
			TweenerGlobal.instance.removeGroup(current);
			TweenerGlobal.gameTimeInstance.removeTweens(current);
			TweenerGlobal.gameTimeInstance.removeGroup(current);
			MultiplayerManager.SetSyncCallbacks(null, null);

			try
			{
				current.Unload(() =>
				{
					callback();
				}, current.HasMode(Mode.Editor));
			}
			catch (System.Exception)
			{
				callback();
			}
		}

		/// <summary>
		/// Loads modules one after another through completion callbacks and reports overall
		/// progress. Progress is (frames of finished modules + the current module's frames scaled
		/// by its own progress) / the total frames. With modules of 10, 30 and 60 frames and the
		/// second at 50%, that gives (10 + 15) / 100 = 0.25. After the last module, a history item
		/// is loaded into the network module before callback runs.
		/// </summary>
		public void OnLoadBegin(HistoryItem historyItem, System.Action callback, System.Action<float> onProgressChanged)
		{
			try
			{
				var modules = this.modules;
				float allFrames = modules.Sum(m => m.GetLoadingFrames());
				var iterationFrames = 0;

				var onProgressModuleChanged = default(System.Action<int, IModule>);
				onProgressModuleChanged = (index, module) =>
				{
					var moduleProgress = module.GetLoadingProgress();
					var frames = Mathf.Lerp(iterationFrames, iterationFrames + module.GetLoadingFrames(), moduleProgress);
					onProgressChanged(frames / allFrames);
				};

				var action = default(System.Action<int>);
				action = (index) =>
				{
					var module = modules[index];
					// index is incremented inside the completion closure, so the progress callback
					// captures its own copy to keep this module's position.
					var i = index;

					module.LoadingRegisterCallback(() => onProgressModuleChanged(i, module));
					module.OnLoadBegin(() =>
					{
						iterationFrames += module.GetLoadingFrames();
						++index;
						if (index >= modules.Count)
						{
							if (historyItem != null)
							{
								network.LoadHistory(historyItem, callback);
							}
							else
							{
								callback();
							}
							action = null;
						}
						else
						{
							action(index);
						}
					});
				};
				action(0);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Notifies every module that loading has ended, then picks the start time source. The
		/// editor uses local synced time plus 500 ms. A replay sets up history playback, marks the
		/// current state as loaded and starts at the current network time. Otherwise
		/// MultiplayerManager.SetLoaded supplies the time.
		/// </summary>
		public void OnLoadEnd()
		{
			for (var index = 0; index < modules.Count; ++index)
			{
				modules[index].OnLoadEnd();
			}

			var onReady = default(System.Action<System.Action<long>>);
			if (HasMode(Mode.Editor))
			{
				onReady = (_callback) =>
				{
					_callback(MW2.Managers.NetworkManager.instance.timeSyncClient.GetLocalTime() + 500L);
				};
			}
			else if (HasMode(Mode.Replay))
			{
				network.SetupStateHistoryUpdatePeriodForReplay();

				network.SetLoaded(currentState);
				onReady = (_callback) =>
				{
					gameStartTime = network.GetCurrentTime();

					status = Status.WaitingForGameStart;
					_callback(gameStartTime);
				};
			}
			else
			{
				onReady = MultiplayerManager.SetLoaded;
			}

			// Every path ends here. It stores the start time and enters WaitingForGameStart, which
			// UpdateTick waits out. The analytics value is the player count.
			onReady(gameStartTime =>
			{
				this.gameStartTime = gameStartTime;

				status = Status.WaitingForGameStart;

				Analytics.SendEvent(
					category: "Battle",
					action: "Started",
					label: $"Multiplayer: {parameters.common.isMultiplayer}, Map ID: {map.mapId}",
					value: players.players.Length
				);
			});

			DoFlags();

			SocialUtils.GetActive().GetLocalProfileForEdit(0).SetState(UserState.Playing);

			// Taken right after the modules' OnLoadEnd and before any tick. HardRestore and full
			// RestoreSession rewind to this snapshot.
			SaveStartGameState();
		}

		/// <summary>
		/// Registers the multiplayer handlers for victory, game close, player disconnect, server
		/// disconnect and state sync.
		/// </summary>
		public void OnBattleVisible()
		{
			MultiplayerManager.SetOnVictory(channel =>
			{
				if (players.localPlayers == null) return;

				// Looks for the local player on the reporting channel and falls back to the first
				// local player; when neither exists, the event is ignored.
				var player = players.localPlayers.FirstOrDefault(x => x.userInfo.messageChannelIdx == channel);
				if (player == null)
				{
					player = players.firstLocalPlayer;
					if (player == null)
						return;
				}
				player.Victory(true, true);
			});
			MultiplayerManager.SetOnGameClose(() =>
			{
				if (current != null)
				{
					current.Quit();
				}
			});
			MultiplayerManager.SetOnPlayerDisconnected(colorIndex =>
			{
				players.OnPlayerDisconnectedFromServer(colorIndex);
			});
			MultiplayerManager.SetOnDisconnectFromServer(OnDisconnected);
			// Skipped while restoring or reconnecting. The hash tick is the earlier of the server
			// tick and the oldest pending event tick, when that is positive. A server tick of 120
			// with an oldest event at 100 gives 100; with an oldest event at 150 it gives 120.
			// Data is sent only if the network has a hash, under the tick it reports.
			MultiplayerManager.SetSyncCallbacks(syncTick =>
			{
				if (isRestoring || isReconnecting)
					return;

				var oldestTick = network.GetOldestEventTick();
				if (oldestTick > 0)
				{
					syncTick = oldestTick >= syncTick ? syncTick : oldestTick;
				}

				int hash;
				long hashTick;
				if (network.GetStateHash(syncTick, out hash, out hashTick))
				{
					MultiplayerManager.SendStateData(hashTick, hash);
				}
			}, OnSyncFail);
		}

		/// <summary>
		/// Rewinds to tick 0: history is cleared, the start snapshot goes into the network and the
		/// current state, modules are restored from it, and gameplay gets OnBattleStarted again.
		/// isRestoringByAsync stays true until an UpdateTick completes its tick loop.
		/// </summary>
		void HardRestore()
		{
			isRestoringByAsync = true;

			SetTick(0);
			network.ClearHistory();
			network.SetLoaded(startGameState);
			currentState.CopyFrom(startGameState);
			currentState.RestoreState(this);

			gameplay.OnBattleStarted();
		}

		/// <summary>
		/// The warn level is read as a restore action. Light restores from reconnectTick when the
		/// oldest history entry is positive and not later than it, and otherwise does a hard
		/// restore. Rewind always does a hard restore, Reconnect starts an async session restore,
		/// and CloseGame forces one quit to the menu.
		/// </summary>
		void OnSyncFail(MultiplayerManager.SyncFail fail)
		{
			var action = (MultiplayerManager.SyncFail.RestoreStateAction)fail.warnLevel;
			Debug.LogError("--- OnSyncFail: " + action);
			switch (action)
			{
				case MultiplayerManager.SyncFail.RestoreStateAction.RestoreLight:
					{
						// Applying OldTick event automatically restore state before this tick
						var oldTick = network.GetOldestEntryTick();
						if (oldTick > 0 && oldTick <= fail.reconnectTick)
						{
							network.SetOldestEventTick(fail.reconnectTick);
						}
						else
						{
							HardRestore();
						}
					}
					break;

				case MultiplayerManager.SyncFail.RestoreStateAction.RestoreRewind:
					HardRestore();
					break;

				case MultiplayerManager.SyncFail.RestoreStateAction.Reconnect:
					{
						isRestoringByAsync = true;
						RestoreSessionAsync();
					}
					break;

				case MultiplayerManager.SyncFail.RestoreStateAction.CloseGame:
					{
						if (closeGameBySyncFail)
						{
							return;
						}
						closeGameBySyncFail = true;
						Debug.LogError("~~~~~ OnSyncFail");
						var game = WindowSystem.FindOpened<GameplayScreen>();
						game.ForceQuitToMenuWithMessage(new LocalizationKey(), Results.DefeatStatus.Disconnect);
					}
					break;
			}
		}

		/// <summary>
		/// Sets isReconnecting before the loader appears, so the sync callback and isOffline
		/// respond at once. A hard RestoreSession then runs, and the loader is hidden when the
		/// server answers.
		/// </summary>
		public void RestoreSessionAsync()
		{
			isReconnecting = true;
			WindowSystem.ShowAsyncLoader(() =>
			{
				var hardRestore = true;
				RestoreSession(hardRestore, WindowSystem.HideAsyncLoader);
			});
		}

		/// <summary>
		/// Ignored while Stopped. Clearing the focus-loss tick makes RestoreSession rewind fully.
		/// This method is also Reconnect's failure handler, so a failed attempt retries unless the
		/// battle has stopped.
		/// </summary>
		public void OnDisconnected()
		{
			if (status == Status.Stopped)
			{
				return;
			}

			lastTickAfterFocusLost = -1;
			Reconnect();
		}

		/// <summary>
		/// Counts down unscaled real time only while Started and offline. At 0.25 s per frame, the
		/// 15 s budget runs out after 60 frames and a forced quit follows. The timer then stays at
		/// or below zero, so the quit is not repeated until going online resets it.
		/// </summary>
		void TestLongReconnect(float deltaTime)
		{
			if (status != Status.Started)
				return;

			if (!isOffline)
			{
				reconnectTimer = 15f;
				return;
			}

			if (reconnectTimer <= 0f)
				return;

			reconnectTimer -= deltaTime;
			if (reconnectTimer > 0f)
				return;

			// Long disconnect - Force close battle
			var game = WindowSystem.FindOpened<GameplayScreen>();
			game.ForceQuitToMenuWithMessage(new LocalizationKey(), Results.DefeatStatus.Disconnect);
		}

		void Reconnect()
		{
			isReconnecting = true;
			// Reconnects to the last host and port; on success it resumes the session without
			// forcing a hard restore.
			MultiplayerManager.TryReconnect(MultiplayerManager.lastConnectedHost, MultiplayerManager.lastConnectedPort, matchingParameters, () =>
			{
				RestoreSession(false);
			}, OnDisconnected);
		}

		/// <summary>
		/// The request carries the room id and a start tick. With no focus-loss tick, or when
		/// hardRestore is set, it asks from tick 0 and rewinds locally, discarding pending events.
		/// Otherwise it asks from lastTickAfterFocusLost and keeps the local state. On error, local
		/// players get a Disconnect defeat and the battle quits at once without the end-game
		/// timeout.
		/// </summary>
		void RestoreSession(bool hardRestore = false, System.Action onComplete = null)
		{
			var reconnectTO = new ReconnectTO();
			reconnectTO.roomId = matchingResult.roomId;
			if (lastTickAfterFocusLost < 0 || hardRestore)
			{
				reconnectTO.lastTick = 0L;
				SetTick(0);
				network.DiscardAllEvents();
				network.ClearHistory();
				network.SetLoaded(startGameState);
				currentState.CopyFrom(startGameState);
				currentState.RestoreState(this);

				gameplay.OnBattleStarted();
			}
			else
			{
				reconnectTO.lastTick = lastTickAfterFocusLost;
			}

			MultiplayerManager.MatchReconnect(reconnectTO, syncComplete =>
			{
				isReconnecting = false;

				if (onComplete != null) onComplete();

				// A null response counts as success. Events are then replayed from the focus-loss
				// tick when one is recorded, and the tick is cleared after either outcome.
				if (syncComplete == null || string.IsNullOrEmpty(syncComplete.error))
				{
					// Restore history event per tick to be correct
					if (lastTickAfterFocusLost >= 0)
						network.SetOldestEventTick(lastTickAfterFocusLost);
				}
				else
				{
					foreach (var player in players.localPlayers)
					{
						player.SetDefeatStatus(Results.DefeatStatus.Disconnect);
					}

					MultiplayerManager.CleanUp();
					
					Quit(true, false);
				}

				lastTickAfterFocusLost = -1;
			});
		}

		public void OnFocusChanged(bool focusStatus)
		{
		}

		/// <summary>
		/// Floors the value, so 2.7 s gives 2 and -0.3 s after the start gives -1.
		/// </summary>
		public int GetSecondsToStart()
		{
			return Mathf.FloorToInt(GetSecondsToStartFloat());
		}

		/// <summary>
		/// Both times are in milliseconds.
		/// </summary>
		public float GetSecondsToStartFloat()
		{
			var currentTime = network.GetCurrentTime();
			return (gameStartTime - currentTime) / 1000f;
		}

		public void SetTimeScale(float timeScale)
		{
			this.timeScale = timeScale;
		}

		public float GetTimeScale(ModuleBase.ModuleGroup group)
		{
			return timeScales[(byte)group];
		}

		/// <summary>
		/// Negative scales are ignored; 0 is accepted and gives that group's modules a tick length
		/// of zero.
		/// </summary>
		public void SetTimeScale(ModuleBase.ModuleGroup group, float scale)
		{
			if (scale < 0f)
				return;

			timeScales[(byte)group] = scale;
		}

		/// <summary>
		/// Modules get pre-render callbacks only while Started.
		/// </summary>
		public void OnPreRenderCallback()
		{
			if (status != Status.Started)
				return;

			for (int index = 0, count = modules.Count; index < count; ++index)
			{
				modules[index].OnPreRender();
			}
		}

		/// <summary>
		/// Modules are notified in list order, then BattleStartEvent is sent, then the static
		/// onStarted runs.
		/// </summary>
		public void OnBattleStarted()
		{
			for (int index = 0, count = modules.Count; index < count; ++index)
			{
				modules[index].OnBattleStarted();
			}

			WindowSystem.SendManualEvent(new BattleStartEvent());

			if (onStarted != null) onStarted();
		}

		public void OnBattleEnded()
		{
		}

		public void UpdateTick()
		{
			// The delta comes from the network clock in milliseconds; timeScale applies only to
			// the per-frame Update delta.
			var currentTime = network.GetCurrentTime();
			var deltaTimeInMilliseconds = currentTime - lastUpdateTime;
			lastUpdateTime = currentTime;

			var deltaTimeInSeconds = deltaTimeInMilliseconds / 1000f;
			var deltaTimeInSecondsTs = deltaTimeInSeconds * timeScale;

			// While waiting, modules get per-frame Updates but no ticks. Once network time reaches
			// gameStartTime, the battle starts, and the same frame goes on to simulate because
			// status is now Started.
			if (status == Status.WaitingForGameStart)
			{
				for (int index = 0, count = modules.Count; index < count; ++index)
				{
					modules[index].Update(deltaTimeInSecondsTs);
				}

				var currentGameTime = network.GetCurrentTime();
				if (currentGameTime >= gameStartTime)
				{
					status = Status.Started;
					results.startBattleTime = network.GetCurrentTime();
					results.endBattleTime = 0L;
					OnBattleStarted();
					ArenaManager.OnBattleBegin(this);
					if (CustomGameManager.IsInRoom())
					{
						CustomGameManager.GetRoom().SetState(CustomGameManager.Room.RoomState.Battle);
					}
					if (CampaignManager.IsActive())
					{
						CampaignManager.Play(map.tutorial);
					}
				}
			}

			// Only in replays or when matching parameters are not real, paused real time pushes
			// gameStartTime forward; UpdateTicks later receives that value.
			if (status == Status.Paused)
			{
				if (HasMode(Mode.Replay) || !matchingParameters.real)
				{
					UpdatePauseTime(deltaTimeInSeconds);
				}
			}

			if (status != Status.Started)
				return;

			TestLongReconnect(deltaTimeInSeconds);

			// Without a root or HUD screen, nothing is simulated or updated.
			if (GetRoot() == null || GetRoot().hudScreen == null)
				return;

			if (isOffline)
			{
				GetRoot().hudScreen.networkConnection.ShowHide(true);
				return;
			}

			GetRoot().hudScreen.networkConnection.ShowHide(false);

			// The module loop below stops for the current tick if current becomes null.
			current = this;
			advanceTick = true;

			var simFrom = 0L;
			var simTo = 0L;
			// Replays and battles with real matching parameters are not clients: they call
			// BeginTick for each tick and roll the event delegate back to simFrom first.
			var isClient = !HasMode(Mode.Replay) && !matchingParameters.real;
			// The network module supplies the half-open range [simFrom, simTo). For simFrom 40 and
			// simTo 43, ticks 40, 41 and 42 run and tick ends at 43.
			network.UpdateTicks(gameStartTime, tick, out simFrom, out simTo, isClient);

			// An injection from LoadState(true) replaces the start of the range.
			if (sourceTickInjection >= 0)
			{
				simFrom = sourceTickInjection;
				sourceTickInjection = -1;
			}

			if (!isClient)
			{
				// If actual tick < eventDelegate
				// Then we have to rollback it to simFrom before all other modules update
				// or they will see the change of tick in frames
				eventDelegate.RollBackTo(simFrom);
			}

			var tickTime = network.GetTickTime();

			{
				// simFrom can be lower than the current tick, in which case those ticks are
				// simulated again.
				tick = simFrom;
				
				while (tick < simTo)
				{
					if (!isClient)
						network.BeginTick(tick, currentState);
					
					for (int index = 0, count = modules.Count; index < count; ++index)
					{
						if (current == null)
						{
							break;
						}

						var module = modules[index];
						// Each module's tick length is the fixed tickTime times its group scale,
						// whatever the frame delta.
						var t = tickTime * timeScales[(byte)module.group];
						module.AdvanceTick(t);
					}

					RecalcMaxTick();
					
					// A replay stops as soon as its maximum tick has been simulated, before the
					// per-frame Update, and tick stays at that value.
					if (HasMode(Mode.Replay) && tick == network.GetMaxReplayTick())
					{
						Stop();

						if (onReplayComplete != null)
						{
							onReplayComplete();
						}
						return;
					}
					++tick;
				}
			}

			this.advanceTick = false;
			// Cleared only on a frame that finishes the tick loop.
			this.isRestoringByAsync = false;

			isUpdating = true;

			// Fog of war begins its update before the modules' per-frame Updates.
			if (fow != null)
				fow.BeginUpdate();

			for (int index = 0, count = modules.Count; index < count; ++index)
			{
				modules[index].Update(deltaTimeInSecondsTs);
			}

			isUpdating = false;

			ArenaManager.OnBattleUpdate(this);
		}

		/// <summary>
		/// Moves whole milliseconds into gameStartTime and keeps the remainder. With 16.7 ms
		/// frames, the first adds 16 and keeps 0.7; the next holds 17.4, adds 17 and keeps 0.4.
		/// </summary>
		private void UpdatePauseTime(float deltaTime)
		{
			pauseTime += deltaTime * 1000f;
			long timeChange = (long) pauseTime;
			gameStartTime += timeChange;
			pauseTime -= timeChange;
		}

		/// <summary>
		/// Without forced, a replay can pause in any status, while other battles pause only when
		/// Started and single player.
		/// </summary>
		public void Pause(bool forced = false)
		{
			if (!forced)
			{
				if (status != Status.Started || parameters.common.isMultiplayer)
				{
					if (!HasMode(Mode.Replay))
					{
						return;
					}
				}
			}

			oldStatus = status;
			status = Status.Paused;

			PauseModules(true);
		}

		private void PauseModules(bool paused)
		{
			for (int index = 0, count = modules.Count; index < count; ++index)
			{
				modules[index].SetPause(paused);
			}
		}

		/// <summary>
		/// Restores the status saved by Pause; modules stay paused only if that status is itself
		/// Paused.
		/// </summary>
		public void Resume()
		{
			status = oldStatus;
			var paused = status == Status.Paused;
			PauseModules(paused);
		}

		/// <summary>
		/// Play and Stop change status without notifying the modules.
		/// </summary>
		public void Play()
		{
			status = Status.Started;
		}

		public void Stop()
		{
			status = Status.Stopped;
		}

		/// <summary>
		/// Records the end time and stores the live stats objects of every player. It then adds the
		/// first local player's stats to the profile's accumulated statistics by building a
		/// PlayerStatistic from them, adding and writing back.
		/// </summary>
		private void CollectResults()
		{
			results.endBattleTime = network.GetCurrentTime();
			results.matchStatistic = players.players.Select(player => player.stats).ToList();

			var currentUser = SocialUtils.GetActive().GetLocalProfileForEdit(0);
			CollectedStatistics collectedStatistics = currentUser.binData.statistics;
			var collectedStatistic = new PlayerStatistic(collectedStatistics);
			collectedStatistic.Add(players.firstLocalPlayer.stats);
			collectedStatistics.Set(collectedStatistic);
		}

		public void Defeat(int channelIdx, Results.DefeatStatus reason)
		{
			// Если это реплей, и к игроку приходит дефеат, то просто ничего не делаем
			if (HasMode(Mode.Replay))
				return;
			
			CollectResults();
			results.localStatus = Results.LocalStatus.Defeat;
			results.defeatStatus = reason;
			
			// In multiplayer, the offer input marks a defeat. clickedHero becomes the first
			// player's hero that the local profile lacks or cannot play. If clickedHero is still
			// null afterwards, the local profile's own hero is used with upgrade set. The field is
			// not cleared here, so an earlier value also skips that fallback.
			if (parameters.common.isMultiplayer)
			{
				OffersManager.currentInput.defeat = true;
				OffersManager.currentInput.upgrade = false;
				
				var activeUser = SocialUtils.GetActive().GetLocalProfile(0);
				for (int i = 0; i < players.players.Length; i++)
				{
					var player = players.players[i];
					if (player.heroInfo.clientId == 90)
						continue;
					
					ProfileHero heroItem = activeUser.GetHeroItem(player.heroInfo);
					if (heroItem == null || !heroItem.CanPlay())
					{
						OffersManager.currentInput.clickedHero = player.heroInfo;
						break;
					}
				}
				
				if (OffersManager.currentInput.clickedHero == null)
				{
					OffersManager.currentInput.clickedHero = SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo();
					OffersManager.currentInput.upgrade = true;
				}
			}

			if (onDefeat != null)
			{
				onDefeat(channelIdx);
			}
			// Later Defeat calls still update the results but no longer reach the callback.
			onDefeat = null;
		}

		/// <summary>
		/// Ignored in replays. The callback is kept unless eraseCallback is true, so it can fire
		/// more than once.
		/// </summary>
		public void Victory(int channelIdx, bool eraseCallback = false)
		{
			if (HasMode(Mode.Replay))
				return;

			CollectResults();
			results.localStatus = Results.LocalStatus.Victory;

			if (onVictory != null)
			{
				onVictory(channelIdx);
			}

			if (eraseCallback)
			{
				onVictory = null;
			}
		}

		/// <summary>
		/// Marking the quit, hiding the indicator and resetting the disconnect handler happen even
		/// for replays and stopped battles. A live battle collects results and, after
		/// endGameTimeout (or 0 when withTimeout is false), stops, notifies the arena, sets the
		/// profile state, clears effects and tween groups, and fires onQuit once.
		/// </summary>
		public void Quit(bool forced = false, bool withTimeout = true)
		{
			isQuitCalled = true;

			GetRoot().hudScreen.networkConnection.ShowHide(false);
			
			MultiplayerManager.ResetSetOnPlayerDisconnected();

			if (HasMode(Mode.Replay))
				return;

			if (status == Status.Stopped)
				return;

			CollectResults();

			var timeout = !withTimeout ? 0f : parameters.common.endGameTimeout;
			// Removing earlier tweens first means a repeated Quit restarts the timer instead of
			// scheduling a second completion.
			TweenerGlobal.instance.removeTweens(this);
			TweenerGlobal.instance.addTween(this, timeout, 0f, 1f).tag(this, this).onComplete(delegate ()
			{
				status = Status.Stopped;
				OnBattleEnded();
				ArenaManager.OnBattleEnd(this);

				SocialUtils.GetActive().GetLocalProfileForEdit(0).SetState(UserState.OnlineAndBusy);
				players.ClearSkillEffects();
				TweenerGlobal.instance.removeGroup(current);
				TweenerGlobal.gameTimeInstance.removeGroup(current);

				if (onQuit != null)
					onQuit(forced);
				onQuit = null;
			});
		}

		/// <summary>
		/// Delete simulates a disconnect, Keypad0 saves a state and Keypad1 loads it without
		/// restoring the tick.
		/// </summary>
		private void DebugStates()
		{
			if (UnityEngine.Input.GetKeyDown(KeyCode.Delete))
			{
				TestDisconnect();
			}

			if (UnityEngine.Input.GetKeyDown(KeyCode.Keypad0))
			{
				SaveState();
			}

			if (UnityEngine.Input.GetKeyDown(KeyCode.Keypad1))
			{
				LoadState(false);
			}
		}

		private void TestDisconnect()
		{
			MultiplayerManager.DebugDisconnect();
		}

		/// <summary>
		/// A separate object, so later copies into currentState leave the snapshot unchanged.
		/// </summary>
		private void SaveStartGameState()
		{
			startGameState = new BattleState();
			startGameState.CopyFrom(currentState);
		}

		/// <summary>
		/// Campaign inactivity is suppressed while the gameplay screen unloads, then the campaign
		/// map starts again.
		/// </summary>
		public void RestartLocalGame()
		{
			var game = root.GetWindow<GameplayScreen>();
			WindowSystem.ShowAsyncLoader(() =>
			{
				CampaignManager.SuppressInactive(true);
				game.UnloadPre(() =>
				{
					game.UnloadPost();
					CampaignManager.SuppressInactive(false);
					CampaignManager.StartMap();
					WindowSystem.HideAsyncLoader();
				});
			});
		}

		/// <summary>
		/// Current network time, plus 5000 ms when useTimeout is true.
		/// </summary>
		public long GetTimeToMatchStart(bool useTimeout)
		{
			var t = network.GetCurrentTime();
			return t + (useTimeout ? 5000L : 0L);
		}

		/// <summary>
		/// Single save slot: a second call overwrites both the state and the tick.
		/// </summary>
		public void SaveState()
		{
			tempState.CopyFrom(currentState);
			savedStateTick = tick;
		}

		/// <summary>
		/// Modules are restored from tempState. With restoreTick, the next simulating UpdateTick
		/// starts from the saved tick; without it, simulation continues from the current tick on
		/// the restored state.
		/// </summary>
		public void LoadState(bool restoreTick)
		{
			currentState.CopyFrom(tempState);
			currentState.RestoreState(this);
			
			if (restoreTick)
			{
				sourceTickInjection = savedStateTick;
			}
		}

		/// <summary>
		/// Non-positive ticks are ignored; otherwise the event delegate runs up to the given tick.
		/// </summary>
		public void SetLastOverwritedHistoryTick(long overwritedTick)
		{
			if (overwritedTick <= 0)
				return;
			
			eventDelegate.RunUpToTick(overwritedTick);
		}
	}
}
