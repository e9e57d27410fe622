/*
 * Runs the waiting phase before a battle. It takes match parameters, or a replay history item,
 * through an OnParametersPass overload, and on show either applies a known matching result or
 * starts live matching. Live matching disconnects, saves the hero, chooses a game server, connects
 * and asks for a match. The result fills the player list and groups, and CountAndStart then waits
 * out a short countdown before PrepareBattle subscribes to other players' loading progress and
 * CreateBattle loads the map into gameplay. The flags ready, battlePrepared, battleLoaded,
 * breakLoading and allPlayersReady record how far this flow has got, and MoveBack, Restart and
 * ClearAndStart read them to pick a path.
 */
namespace MW2.UI.BattlePreparing.Waiting
{
    using MW2;
    using MW2.BattlePreparing.Waiting.Components;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Modules;
    using UnityEngine.UI.Windows.Plugins.Analytics;
    using UnityEngine.UI.Windows.Plugins.Localization;

    public class WaitingScreen : WaitingScreenBase
    {
        /// <summary>
        /// Default countdown length returned by GetTimeout when
        /// matchParameters.withoutMatchingTimeout is false. CountAndStart uses it as the length of
        /// the counter tween.
        /// </summary>
        private const Int32 TIMEOUT = 2;

        /// <summary>
        /// keyStep1 through keyStep4 are shown in the header as StartMatching advances: step 1 when
        /// it begins, step 2 while the hero is saved after disconnecting, step 3 once a game server
        /// is chosen, and step 4 once connected and matching.
        /// </summary>
        public LocalizationKey keyStep1;
        public LocalizationKey keyStep2;
        public LocalizationKey keyStep3;
        public LocalizationKey keyStep4;
        public LocalizationKey keyDescription;

        public LocalizationKey keyCOOP;
        public LocalizationKey keyFFA;
        /// <summary>
        /// Shown, together with the map id, when loading the matched map fails in OnMatchingResult.
        /// </summary>
        public LocalizationKey keyErrorLoadMap;
        public LocalizationKey keyErrorConnection;

        private WindowLayoutElement playersContainer;
        private WindowLayoutElement tipsContainer;
        private WindowLayoutElement headerContainer;

        /// <summary>
        /// Fetched from Tag5 on every OnShowBegin, because UpdateCustomBackground may swap it for
        /// the Tag7 component. CountAndStart also tweens it before the battle is prepared.
        /// </summary>
        private ImageComponent background;
        private PlayersListComponent players;
        private ButtonComponent exitButton;

        private TextComponent counter;

        private GameInfoComponent header;
        /// <summary>
        /// Single progress bar for campaign mode, where it is shown in place of the player list.
        /// UpdatePlayerUI only writes to it while it is visible.
        /// </summary>
        private MW2.UI.Other.MainLoader.Components.LoaderComponent localProgress;

        /// <summary>
        /// Set by MoveBack once the battle is already prepared. A load that finishes later, or
        /// ClearAndStart, then restarts the waiting screen instead of entering the battle.
        /// </summary>
        private Boolean breakLoading = false;
        /// <summary>
        /// Set from FlowGameplay in CreateBattle and set back to null in ClearAndStart after the
        /// hand-off. Break checks it to decide whether every window except this one and dontDestroy
        /// must be hidden.
        /// </summary>
        private MW2.UI.Gameplay.Gameplay.GameplayScreen gameplay;

        /// <summary>
        /// True from the moment CountAndStart starts until StopCounter runs. MoveBack reads it to
        /// choose between disconnecting and restarting, and the console-key callbacks read it to
        /// hide the back controls.
        /// </summary>
        private Boolean ready;
        /// <summary>
        /// Once true, UpdateCustomBackground ignores later maps for the rest of this show.
        /// </summary>
        private Boolean customBackground;
        /// <summary>
        /// When true, OnShowEnd matches again from scratch even though a matching result was passed
        /// in. OnShowBegin does not reset it.
        /// </summary>
        private Boolean restart;
        /// <summary>
        /// Set in PrepareBattle. After that point MoveBack no longer disconnects directly and
        /// instead flags breakLoading.
        /// </summary>
        private Boolean battlePrepared;
        /// <summary>
        /// Set only when the gameplay load finishes with no pending break. Spectators need this
        /// flag before CallOnLoaded may start the battle.
        /// </summary>
        private Boolean battleLoaded;
        /// <summary>
        /// Set by CallOnLoaded when the server reports every player loaded.
        /// </summary>
        private Boolean allPlayersReady;
        /// <summary>
        /// Makes sure KickPlayer restarts the screen at most once per show, even though progress
        /// updates keep repeating the disconnected entries.
        /// </summary>
        private Boolean kickRestarted;

        /// <summary>
        /// Replaced wholesale by FillDefaultMatchParameters and by the OnParametersPass overloads.
        /// OnDeinit sets it to null, so one of these must run before the next show.
        /// </summary>
        public Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchParameters = new Managers.Multiplayer.MultiplayerManager.Matching.Parameters();

        /// <summary>
        /// Non-null only in replay mode. It makes OnShowEnd build historyMatchingResult from
        /// itself, skips the Ready call and the progress subscription, and selects Replay battle
        /// mode.
        /// </summary>
        private ServerApi.HistoryListTO.HistoryItem historyItem;
        /// <summary>
        /// A result supplied by the caller or built from historyItem. While it is set,
        /// OnMatchingResult uses it instead of whatever result it receives and pushes it into the
        /// multiplayer manager.
        /// </summary>
        private Managers.Multiplayer.MultiplayerManager.Matching.Result historyMatchingResult;

        /// <summary>
        /// Filled by MapsManager.GetPlayerGroups in OnUpdateMatching and attached to matching
        /// results as their groups. Clear empties the same list object that those results
        /// reference.
        /// </summary>
        private List<Managers.PlayersGroup> groups = new List<Managers.PlayersGroup>();

        /// <summary>
        /// Called after a failed connection forces the screen back. OnShowBegin sets it to null, so
        /// a handler assigned before the show begins is discarded.
        /// </summary>
        public Action onDisconnected;

        /// <summary>
        /// Replay entry point: defaults are filled and then marked as emulator and not real.
        /// OnShowEnd turns the history item into the matching result.
        /// </summary>
        public void OnParametersPass(ServerApi.HistoryListTO.HistoryItem historyItem)
        {
            this.FillDefaultMatchParameters();
            matchParameters.emulator = true;
            matchParameters.real = false;
            this.historyItem = historyItem;
        }

        /// <summary>
        /// The defaults call still clears historyItem and historyMatchingResult when a local
        /// profile exists, and the caller's parameters then replace the defaults entirely.
        /// </summary>
        public void OnParametersPass(Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchParameters)
        {
            this.FillDefaultMatchParameters();

            this.matchParameters = matchParameters;
        }

        /// <summary>
        /// With a result supplied, OnShowEnd feeds it straight into OnMatchingResult and the
        /// countdown, so no server matching takes place. Restart uses this overload.
        /// </summary>
        public void OnParametersPass(Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchParameters, Managers.Multiplayer.MultiplayerManager.Matching.Result matchResult)
        {
            this.FillDefaultMatchParameters();

            this.matchParameters = matchParameters;

            this.historyMatchingResult = matchResult;
        }

        /// <summary>
        /// Passing restart true keeps the supplied result stored but makes OnShowEnd run
        /// StartMatching anyway.
        /// </summary>
        public void OnParametersPass(Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchParameters, Managers.Multiplayer.MultiplayerManager.Matching.Result matchResult, Boolean restart)
        {
            this.FillDefaultMatchParameters();

            this.matchParameters = matchParameters;

            this.historyMatchingResult = matchResult;

            this.restart = restart;
        }
        
        /// <summary>
        /// Clears historyItem again here because FillDefaultMatchParameters changes nothing when
        /// there is no local profile.
        /// </summary>
        public override void OnEmptyPass()
        {
            base.OnEmptyPass();
            this.FillDefaultMatchParameters();

            this.historyItem = null;
        }

        /// <summary>
        /// With no local profile it returns before touching anything, so earlier parameters and
        /// history state stay as they were.
        /// </summary>
        public void FillDefaultMatchParameters()
        {
            Managers.SocialPlatforms.ILocalProfile localProfile = Managers.SocialUtils.GetActive().GetLocalProfile();
            if (localProfile == null) return;

            this.historyItem = null;
            this.historyMatchingResult = null;

            this.matchParameters = new Managers.Multiplayer.MultiplayerManager.Matching.Parameters();

            this.matchParameters.FillHeroInfos(Managers.SocialUtils.GetActive().GetLocalProfiles());
            // mode, winMode, mapId and conditions are fixed values. conditions 0 makes OnShowBegin
            // pass false to ArenaManager.SetActive, since it tests conditions > 0.
            this.matchParameters.mode = 3;
            this.matchParameters.winMode = 15;
            this.matchParameters.mapId = 0;
            this.matchParameters.maps = Managers.MapsManager.GetMapsForMatching();
            // real and emulator come from the network manager's board, while the maps come from
            // MapsManager.GetMapsForMatching.
            this.matchParameters.real = Managers.BaseManager<Managers.NetworkManager>.instance.board.realMatch;
            this.matchParameters.group = Managers.UsersManager.context.group;
            this.matchParameters.emulator = Managers.BaseManager<Managers.NetworkManager>.instance.board.inEmulator;
            this.matchParameters.conditions = 0;
            this.matchParameters.withoutGameplayTimeout = true;
        }

        /// <summary>
        /// Looks up the layout components and containers once. Every later method assumes these
        /// references exist until OnDeinit clears them.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.players, LayoutTag.Tag0);
            this.GetLayoutComponent(out this.exitButton, LayoutTag.Tag14);

            this.GetLayoutComponent(out this.counter, LayoutTag.Tag2);

            this.GetLayoutComponent(out this.header, LayoutTag.Tag4);
            this.GetLayoutComponent(out this.localProgress, LayoutTag.Tag0);

            this.playersContainer = this.GetLayoutContainer(LayoutTag.Tag1);
            this.headerContainer = this.GetLayoutContainer(LayoutTag.Tag4);
            this.tipsContainer = this.GetLayoutContainer(LayoutTag.Tag6);
        }

        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);

            // readiness and restart are not reset here, because OnShowBegin resets ready and
            // kickRestarted before each show and restart is set by the next parameter pass.
            this.allPlayersReady = false;
            this.breakLoading = false;
            this.battlePrepared = false;
            this.battleLoaded = false;

            this.playersContainer = null;
            this.tipsContainer = null;
            this.headerContainer = null;

            this.background = null;
            this.players = null;
            this.exitButton = null;
            this.counter = null;
            this.header = null;
            this.localProgress = null;

            this.matchParameters = null;

            this.historyItem = null;
            this.historyMatchingResult = null;
            
            this.gameplay = null;

            // The old list is emptied before it is replaced, so any matching result still holding
            // it as its groups ends up with no groups.
            this.groups.Clear();
            this.groups = new List<Managers.PlayersGroup>();

            this.onDisconnected = null;
        }

        /// <summary>
        /// Resets the per-show flags and lays out the screen. Campaign mode shows only the local
        /// progress bar; otherwise the player list, the header and an exit button wired to MoveBack
        /// are shown.
        /// </summary>
        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.allPlayersReady = false;
            this.kickRestarted = false;
            this.ready = false;
            this.customBackground = false;
            this.breakLoading = false;
            this.battlePrepared = false;
            this.battleLoaded = false;
            
            this.onDisconnected = null;

            this.players.Clear();
            this.counter.Hide(true);

            this.header.SetInfo(this.matchParameters, String.Empty);

            // Re-fetched from Tag5 because an earlier show may have switched background to the
            // Tag7 custom image.
            this.GetLayoutComponent(out this.background, LayoutTag.Tag5);
            // The arena is activated only for a positive conditions value, and it receives the
            // parameters before any matching starts.
            Managers.ArenaManager.SetActive(this.matchParameters.conditions > 0);
            Managers.ArenaManager.OnMatching(this.matchParameters);

            // The local bar is reset to zero before the campaign or non-campaign layout decides
            // whether it is visible.
            this.localProgress.SetProgress(0f, true);
            if (Managers.CampaignManager.IsActive() == true)
            {
                this.exitButton.GetLayoutRoot().Hide();

                this.playersContainer.Hide();
                this.localProgress.Show();

                this.tipsContainer.Hide();
                this.headerContainer.Hide();
                this.header.SetInfo(this.matchParameters, String.Empty);
            }
            else
            {
                this.exitButton.GetLayoutRoot().Show();
                this.exitButton.SetCallback(() => { this.MoveBack(); });

                this.playersContainer.Show();
                this.headerContainer.Show();

                this.tipsContainer.Hide();
                this.localProgress.Hide();
            }
        }

        /// <summary>
        /// Sets up console controls and then starts the flow. A known result that is not a restart
        /// is applied and counted down directly; every other case calls StartMatching.
        /// </summary>
        public override void OnShowEnd()
        {
            base.OnShowEnd();

            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null)
            {
                // The input callbacks below hide the back controls once ready is true, so the
                // player cannot leave during the countdown through them.
                consoleKeys.Clear(true);

                consoleKeys.AddBackButton(() => { this.MoveBack(); });

                consoleKeys.RegisterInput(() =>
                {
                    if (this.ready == true) consoleKeys.Hide();
                    else
                    {
                        consoleKeys.Show();

                        consoleKeys.Show(MW2.Managers.Input.Manager.InputKey.B);
                    }
                    this.exitButton.GetLayoutRoot().Hide();
                });

                consoleKeys.RegisterNoInput(() =>
                {
                    if (this.ready == true) this.exitButton.GetLayoutRoot().Hide();
                    else this.exitButton.GetLayoutRoot().Show();
                });
                consoleKeys.ChangeInput();

                // Campaign and replay runs hide the console keys entirely, after their callbacks
                // were registered.
                if (Managers.CampaignManager.IsActive() == true || this.historyItem != null)
                {
                    consoleKeys.Hide();
                }
            }

            // In replay mode this built result overrides any result passed in earlier.
            if (this.historyItem != null)
            {
                this.historyMatchingResult = new Managers.Multiplayer.MultiplayerManager.Matching.Result(this.historyItem);
            }

            if (this.historyMatchingResult != null && this.restart == false)
            {
                // Stores these parameters as the last matching parameters in the multiplayer
                // manager before the known result is applied.
                Managers.Multiplayer.MultiplayerManager.SetCustomLastMatchingParameters(this.matchParameters);

                this.OnMatchingResult(this.historyMatchingResult);
                this.CountAndStart(GetTimeout());
            }
            else
            {
                this.StartMatching();
            }
        }

        /// <summary>
        /// Applies a map's custom loading image at most once per show, and only when the map's
        /// preferences allow loading a background and list at least one image.
        /// </summary>
        private void UpdateCustomBackground(Database.MapBaseInfo mapInfo)
        {
            if (this.customBackground == true) return;
            if (mapInfo.preferences.loadBackground == false) return;

            var resources = mapInfo.preferences.customLoadingImagesResource;

            if (resources != null && resources.Length > 0)
            {
                this.customBackground = true;
                this.GetLayoutComponent(out this.background, LayoutTag.Tag7);

                // The integer Random.Range excludes its upper bound, so with three resources the
                // index is 0, 1 or 2.
                var resource = resources[UnityEngine.Random.Range(0, resources.Length)];
                // The background is shown only after SetImage reports the image as set, not
                // immediately.
                this.background.SetImage(resource, () =>
                {
                    this.background.Show(true);
                });
            }
        }

        /// <summary>
        /// Returns 0 when matching has no timeout, which makes CountAndStart skip the countdown and
        /// call its callback at once.
        /// </summary>
        protected virtual Int32 GetTimeout()
        {
            if (this.matchParameters.withoutMatchingTimeout) return 0;
            return WaitingScreen.TIMEOUT;
        }

        /// <summary>
        /// Runs live matching as a chain of callbacks: disconnect, save hero, choose game server,
        /// connect, match, then count down. Campaign mode starts directly at the server choice
        /// using the user's stored host and port.
        /// </summary>
        private void StartMatching()
        {
            this.players.Clear();
            // Stops any countdown left from an earlier match so CountAndStart can start again,
            // because it returns early while ready is true.
            this.StopCounter();

            // The callbacks below capture this local copy, so the chain keeps the parameters it
            // started with even if the field is later replaced or set to null by OnDeinit.
            Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchParameters = this.matchParameters;

            // The counter is visible only when a matching timeout applies; both branches refresh
            // the console-key input state.
            if(matchParameters.withoutMatchingTimeout == true)
            {
                this.counter.Hide(true);

                ConsoleKeys consoleKeys = this.GetModule<ConsoleKeys>();
                if(consoleKeys != null) consoleKeys.ChangeInput();
            }
            else
            {
                this.counter.Show();

                ConsoleKeys consoleKeys = this.GetModule<ConsoleKeys>();
                if (consoleKeys != null) consoleKeys.ChangeInput();
            }
            this.counter.SetText(String.Empty);

            this.header.SetInfo(matchParameters, this.keyStep1);
            Managers.SocialUtils.GetActive().GetLocalProfileForEdit().SetState(UserState.OnlineAndBusy);

            // Second half of the chain: connects to the chosen server, marks a custom room as
            // loading, then requests the match.
            Action<String, Int32> onGameServerChoosed = (host, port) =>
            {
                // Returns early when the screen compares equal to null by the time the server
                // choice arrives.
                if (this == null) return;

                this.header.SetInfo(matchParameters, this.keyStep3);

                Managers.Multiplayer.MultiplayerManager.Connect(host, port, matchParameters, () =>
                {
                    if (this == null) return;

                    this.header.SetInfo(matchParameters, this.keyStep4);
                    this.counter.SetText(String.Empty);

                    // Live matches install a no-op handler for players disconnecting; replays
                    // leave the handler as it is.
                    if (this.historyItem == null) Managers.Multiplayer.MultiplayerManager.SetOnPlayerDisconnected((colorIndex) => { });

                    // Идём на матчинг
                    if (Managers.CustomGameManager.IsInRoom())
                    {
                        Managers.CustomGameManager.GetRoom().SetState(Managers.CustomGameManager.Room.RoomState.Loading);
                    }

                    // Only the completion callback acts. It reads the result back from the manager
                    // rather than from the first callback's argument, then starts the countdown.
                    Managers.Multiplayer.MultiplayerManager.Match(matchParameters, (Managers.Multiplayer.MultiplayerManager.Matching.Result result) =>
                    {
                    }, () =>
                    {
                        if (this == null) return;

                        this.OnMatchingResult(MW2.Managers.Multiplayer.MultiplayerManager.GetMatchingResult());
                        this.CountAndStart(GetTimeout());
                    });
                }, () =>
                {
                    // A failed connection matters only while this screen is active. It forces the
                    // screen back and then notifies onDisconnected.
                    if (this.GetActiveState() == ActiveState.Active)
                    {
                        this.MoveBack(true);
                        if (this.onDisconnected != null) this.onDisconnected();
                    }
                });
            };

            // Picks the game server once the hero is saved. It is ignored if the screen is no
            // longer active, for example after the player left during the save.
            Action onHeroSaved = () =>
            {
                if (this.GetActiveState() != ActiveState.Active) return;

                String host = Managers.UsersManager.instance.GetGameHost();
                Int32 port = Managers.UsersManager.instance.GetGamePort();

                if (Managers.CampaignManager.IsActive() == true)
                {
                    onGameServerChoosed(host, port);
                }
                else
                {
                    MW2.Managers.NetworkManager.ChooseGameServer(matchParameters, (response) =>
                    {
                        if (this.GetActiveState() != ActiveState.Active) return;

                        if (response.WithError() == false)
                        {
                            // The response overrides the defaults only field by field: a null host
                            // or a port of 0 keeps the UsersManager value.
                            if (response.data.host != null) host = response.data.host;

                            if (response.data.port > 0) port = response.data.port;

                            onGameServerChoosed(host, port);
                        }
                        else
                        {
                            // On an error the message is shown first, then the profile is fetched
                            // again, and only then does the screen move back.
                            UI.Social.Login.LoginScreen.ShowErrorByResponse(response.error, () =>
                            {
                                Managers.NetworkManager.GetProfile((result) =>
                                {
                                    this.MoveBack();
                                });
                            });
                        }
                    });
                }
            };

            this.players.HideLoaders();
            if (Managers.CampaignManager.IsActive() == true)
            {
                onHeroSaved();
            }
            else
            {
                // Runs once the disconnect completes. Only the first entry of heroInfos is saved,
                // so the list must hold at least one hero.
                Action disconnected = () =>
                {
                    this.header.SetInfo(matchParameters, this.keyStep2);

                    Managers.Multiplayer.MultiplayerManager.Matching.Parameters.HeroInfo hero = matchParameters.heroInfos[0];
                    Managers.NetworkManager.SaveHero(hero.heroClientId, hero.heroSkinIndex, hero.heroSkinBuildingIndex, (response) =>
                    {
                        UnityEngine.Debug.Log("Hero saved, window state: " + this.GetActiveState());

                        if (this.GetActiveState() != ActiveState.Active) return;

                        if (response.WithError() == false)
                        {
                            // The analytics event is sent only after a successful save, before the
                            // chain moves on to the server choice.
                            Analytics.SendEvent("Matching", "hero", hero.heroClientId.ToString());
                            onHeroSaved();
                        }
                        else
                        {
                            UI.Social.Login.LoginScreen.ShowErrorByResponse(response.error, () =>
                            {
                                Managers.NetworkManager.GetProfile((result) =>
                                {
                                    this.MoveBack();
                                });
                            });
                        }
                    });
                };

                // Inside a custom room the server-disconnect handler is cleared before this
                // disconnect starts the matching chain.
                if (Managers.CustomGameManager.IsInRoom())
                {
                    Managers.Multiplayer.MultiplayerManager.SetOnDisconnectFromServer(null);
                }
                Managers.Multiplayer.MultiplayerManager.Disconnect(disconnected);
            }
        }

        /// <summary>
        /// Applies a matching result to the screen. A stored history result takes precedence and is
        /// also written into the manager, so later GetMatchingResult and IsSpectator calls see it.
        /// </summary>
        public void OnMatchingResult(Managers.Multiplayer.MultiplayerManager.Matching.Result result)
        {
            if (this == null) return;

            if (this.historyMatchingResult != null && matchParameters != null)
            {
                result = this.historyMatchingResult;
                Managers.Multiplayer.MultiplayerManager.SetMatchingResult(result);
            }

            Int32 playersCount = result.players;

            if (Managers.CampaignManager.IsActive() == true)
            {
                this.header.SetInfo(matchParameters, String.Empty);
            }
            else
            {
                this.header.SetInfo(matchParameters, String.Empty);
            }

            // A map id below 1 means no map is loaded, and the result's own players count sizes
            // the list. Otherwise the loaded map's player count is used, and a load failure shows
            // keyErrorLoadMap and moves back.
            if (result.mapId < 1)
            {
                this.OnUpdateMatching(result, playersCount);
            }
            else
            {
                Managers.BaseManager<Managers.MapsManager>.instance.LoadMap(result.mapId, (mapInfo) =>
                {
                    this.UpdateCustomBackground(mapInfo);
                    this.OnUpdateMatching(result, mapInfo.GetPlayers().Count);
                }, () =>
                {
                    this.FlowFunctionInfoFunction(this.keyErrorLoadMap, result.mapId);

                    this.MoveBack();
                });
            }
        }

        /// <summary>
        /// Rebuilds the player list and groups from a result. In campaign mode the list is only
        /// cleared.
        /// </summary>
        private void OnUpdateMatching(Managers.Multiplayer.MultiplayerManager.Matching.Result result, Int32 playersCount)
        {
            if (this == null) return;

            this.players.Clear();
            this.groups.Clear();

            if (Managers.CampaignManager.IsActive() == true) return;

            var userIds = result.connectedPlayers;
            // Array.Resize gives the local variable an array of exactly playersCount entries,
            // padding with nulls or truncating; result.connectedPlayers is not changed. For
            // example, two connected players on a four-player map give four entries, the last two
            // null.
            Array.Resize(ref userIds, playersCount);

            Database.Map.Mode mode = result.mode;

            this.header.SetInfo(matchParameters, String.Empty);

            // Вычисляем отряды
            Managers.MapsManager.GetPlayerGroups(mode, userIds.ToList(), this.groups);
            // Attaching the shared list lets later readers of the result see the same groups that
            // the player list was built from.
            result.groups = this.groups;

            this.players.SetPlayers(mode, playersCount, this.groups);
        }

        /// <summary>
        /// Leaves the screen in a way that depends on progress. Before the battle is prepared and
        /// before the countdown, it disconnects, cleans up and hides. After the countdown has
        /// started, it restarts. Once prepared, it flags breakLoading and restarts only if the
        /// battle has already loaded; otherwise the pending load sees the flag.
        /// </summary>
        protected virtual void MoveBack(Boolean forced = false, WindowBase dontDestroy = null)
        {
            // The profile state goes back to Online and any custom room is destroyed before any of
            // the branches run.
            Managers.SocialUtils.GetActive().GetLocalProfileForEdit().SetState(UserState.Online);

            if (Managers.CustomGameManager.IsInRoom())
            {
                Managers.CustomGameManager.DestroyCurrentRoom();
            }

            if (this.battlePrepared == false)
            {
                if (this.ready == false)
                {
                    Managers.Multiplayer.MultiplayerManager.Disconnect(() => 
                    {
                        Managers.Multiplayer.MultiplayerManager.CleanUp();

                        this.Hide();
                    });
                }
                else
                {
                    this.Restart(dontDestroy);
                }
            }
            else
            {
                this.breakLoading = true;

                if (this.battleLoaded == true)
                {
                    this.Restart(dontDestroy);
                }
            }
        }

        /// <summary>
        /// Tears everything down with Break and then opens a fresh WaitingScreen. The two-argument
        /// overload leaves restart false, so a non-null result is applied again without matching,
        /// while a null result starts live matching.
        /// </summary>
        private void Restart(WindowBase dontDestroy = null)
        {
            // Both values are copied before Break hides this screen, so the new screen still gets
            // them even if this instance's fields are cleared meanwhile.
            var matchParameters = this.matchParameters;
            var matchResult = this.historyMatchingResult;

            this.Break(dontDestroy, true, delegate
            {
                WindowSystem.Show<WaitingScreen>((w) =>
                {
                    w.OnParametersPass(matchParameters, matchResult);
                });
            });
        }

        /// <summary>
        /// Closes the battle, disconnects, refreshes the profile and cleans up the multiplayer
        /// state in that order, then hides this screen and finally calls callback.
        /// </summary>
        public void Break(WindowBase dontDestroy = null, Boolean immediately = false, Action callback = null)
        {
            global::TweenerGlobal.instance.removeTweens(this);

            Managers.GameManager.CloseBattle(delegate
            {
                Managers.Multiplayer.MultiplayerManager.Disconnect(delegate
                {
                    Managers.NetworkManager.GetProfile((response) =>
                    {
                        // A failed profile fetch keeps the current local profile, but the state is
                        // still set to Online and cleanup still runs.
                        if (response.WithError() == false)
                        {
                            Managers.SocialUtils.GetActive().SetLocalProfile(response.data);
                        }
                        Managers.SocialUtils.GetActive().GetLocalProfileForEdit().SetState(UserState.Online);

                        Managers.Multiplayer.MultiplayerManager.CleanUp();

                        // When gameplay was created, every window except this one and dontDestroy
                        // is hidden and cleaned, and the default windows are shown before this
                        // screen hides.
                        if (this.gameplay != null)
                        {
                            var windows = new List<WindowBase>() { this, dontDestroy };
                            WindowSystem.HideAllAndClean(windows, () =>
                            {
                                WindowSystem.ShowDefault();

                                this.Hide(immediately);

                                if (callback != null) callback();
                            }, false, immediately);
                        }
                        else
                        {
                            this.Hide(immediately);

                            if (callback != null) callback();
                        }
                    });
                }, true);
            });
        }

        /// <summary>
        /// Undoes CountAndStart's ready state. It does nothing while not ready, which keeps
        /// repeated calls harmless.
        /// </summary>
        private void StopCounter()
        {
            if (this.ready == false) return;

            this.ready = false;
            this.counter.Hide();

            ConsoleKeys consoleKeys = this.GetModule<ConsoleKeys>();
            if(consoleKeys != null) consoleKeys.ChangeInput();

            global::TweenerGlobal.gameTimeInstance.removeTweens(this);
        }

        /// <summary>
        /// Starts the pre-battle countdown once; a second call while ready is ignored. After the
        /// delay, live non-spectator players send Ready and wait for its reply, while replays and
        /// spectators go straight to PrepareBattle.
        /// </summary>
        private void CountAndStart(Int32 time)
        {
            if (this.ready == true) return;
            this.ready = true;

            ConsoleKeys consoleKeys = this.GetModule<ConsoleKeys>();
            // Without a console-key module the exit button is hidden directly, because the input
            // callbacks that would hide it are not registered.
            if(consoleKeys != null) consoleKeys.ChangeInput();
            else this.exitButton.GetLayoutRoot().Hide();

            Action callback = () =>
            {
                if(this.historyMatchingResult == null && this.IsSpectator() == false)
                {
                    Managers.Multiplayer.MultiplayerManager.Ready((result) =>
                    {
                        this.PrepareBattle();
                    });
                }
                else
                {
                    this.PrepareBattle();
                }
            };

            // With a positive time the counter tween runs first, and a second tween on background
            // must complete before callback. A time of 0 hides the counter and calls callback
            // immediately.
            if (time > 0)
            {
                this.counter.Show(true);

                global::TweenerGlobal.instance.removeTweens(this);
                global::TweenerGlobal.instance.addTween(this, time, time, 0).tag(this).onUpdate((w, value) =>
                {
                    if(this == null) return;
                }).onComplete(() =>
                {
                    if(this == null) return;
                    this.counter.Hide();

                    global::TweenerGlobal.instance.removeTweens(this.background);
                    global::TweenerGlobal.instance.addTween(this.background, 1f, 0, 1f).tag(this.background).onUpdate((obj, value) =>
                    {
                    }).onComplete(() =>
                    {
                        callback();
                    });
                });
            }
            else
            {
                this.counter.Hide();
                callback();
            }
        }

        /// <summary>
        /// Marks the battle as prepared and starts loading it. Live matches also listen for
        /// everyone's progress, and the loaded notification goes to CallOnLoaded.
        /// </summary>
        private void PrepareBattle()
        {
            this.battlePrepared = true;
            this.players.ShowProgress();

            if (this.historyItem == null)
            {
                Managers.Multiplayer.MultiplayerManager.SubscribeProgressReceived((progressData) =>
                {
                    /* Loading progress for players */
                    for (Int32 i = 0; i < progressData.items.Length; ++i)
                    {
                        var data = progressData.items[i];
                        // A connected entry updates that player's bar. A disconnected one goes to
                        // KickPlayer, which restarts the whole wait once.
                        if (data.connected == true)
                        {
                            this.UpdatePlayerUI(data.userId, data.value);
                        }
                        else
                        {
                            this.KickPlayer(data.userId);
                        }
                    }
                }, this.CallOnLoaded);
            }
            // CreateBattle runs at once, without waiting for any progress message.
            this.CreateBattle();
        }

        /// <summary>
        /// Records that the server reported every player loaded. A spectator must also have
        /// finished its own load; otherwise CreateBattle calls ClearAndStart later, once
        /// battleLoaded is set.
        /// </summary>
        private void CallOnLoaded(Managers.Multiplayer.MultiplayerManager.LoadedTO to)
        {
            this.allPlayersReady = true;

            if (this.IsSpectator() == true && this.battleLoaded == false) return;

            this.ClearAndStart();
        }

        /// <summary>
        /// Returns true when the current matching result lists a spectator whose id equals the
        /// local profile's serverUserId. A null spectator list gives false.
        /// </summary>
        private Boolean IsSpectator()
        {
            if (Managers.Multiplayer.MultiplayerManager.GetMatchingResult().spectators != null)
            {
                if (Managers.Multiplayer.MultiplayerManager.GetMatchingResult().spectators.Any(x => x.id == Managers.SocialUtils.GetActive().GetLocalProfile().serverUserId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ids of 0 or below are ignored. The first positive id restarts the screen, and
        /// kickRestarted blocks any further restarts.
        /// </summary>
        private void KickPlayer(Int64 userId)
        {
            if (userId > 0L && this.kickRestarted == false)
            {
                this.kickRestarted = true;
                this.Restart();
            }
        }

        /// <summary>
        /// The predicate walks the null-checked chain down to the user id, so slots with no user
        /// info are skipped rather than throwing.
        /// </summary>
        private void UpdatePlayerUI(Int64 playerId, Single progress)
        {
            if (this.localProgress.IsVisible() == true)
            {
                this.localProgress.SetProgress(progress, false);
            }

            this.players.SetProgress(e => e != null && e.GetUserInfo() != null && e.GetUserInfo().GetInfo() != null && e.GetUserInfo().GetInfo().user != null && e.GetUserInfo().GetInfo().user.id == playerId, progress);
        }

        /// <summary>
        /// Hides and cleans the other windows, then chooses the battle mode: Default for live play
        /// and Replay for history, with Spectator overriding either. It then loads the map and
        /// creates gameplay. Any map-load failure or UnityException hides the gameplay if it exists
        /// and forces MoveBack.
        /// </summary>
        private void CreateBattle()
        {
            WindowSystem.HideAllAndClean(this, () =>
            {
                this.header.SetInfo(this.matchParameters, String.Empty);

                MW2.Gameplay.Battle.Mode battleMode = MW2.Gameplay.Battle.Mode.Default;
                Managers.Multiplayer.MultiplayerManager.Matching.Result result = null;
                if (this.historyItem == null)
                {
                    result = Managers.Multiplayer.MultiplayerManager.GetMatchingResult();
                    result.groups = this.groups;
                    battleMode = MW2.Gameplay.Battle.Mode.Default;
                }
                else
                {
                    result = this.historyMatchingResult;
                    result.groups = this.groups;
                    battleMode = MW2.Gameplay.Battle.Mode.Replay;
                }

                if (this.IsSpectator() == true)
                {
                    battleMode = MW2.Gameplay.Battle.Mode.Spectator;
                }

                // The AI complexity from the match parameters is passed to the map load, and the
                // failure callback forces the screen back.
                Managers.BaseManager<Managers.MapsManager>.instance.LoadMap(result.mapId, (mapData) =>
                {
                    if (this.historyItem == null && this.IsSpectator() == false)
                    {
                        // Live non-spectator players report zero progress before gameplay is
                        // created.
                        Managers.Multiplayer.MultiplayerManager.SetProgress(0, false);
                    }

                    try
                    {
                        // Load progress is reported to the server in live play. Replays have no
                        // server, so they drive the bars of the first result.players entries of
                        // connectedPlayers directly.
                        Action<Single> callback = (progress) =>
                        {
                            if (this.historyItem == null)
                            {
                                if (this.IsSpectator() == false)
                                {
                                    Managers.Multiplayer.MultiplayerManager.SetProgress(progress, false);
                                }
                            }
                            else
                            {
                                for (Int32 i = 0; i < result.players; ++i)
                                {
                                    Int64 userId = result.connectedPlayers[i].user.id;
                                    this.UpdatePlayerUI(userId, progress);
                                }
                            }
                        };

                        this.gameplay = this.FlowGameplay(w =>
                        {
                            // The map's audio id replaces the window's only when it is positive.
                            if (mapData.audio.id > 0) w.audio.id = mapData.audio.id;
                        }, mapData, battleMode, callback, result, this.matchParameters, this.historyItem);

                        // The callback runs when the gameplay load completes. Real matches take
                        // one energy from a non-spectator player at this point.
                        this.gameplay.OnLoadBegin(delegate
                        {
                            try
                            {
                                this.gameplay.OnLoadEnd();
                                if (this.matchParameters.real == true && this.IsSpectator() == false)
                                {
                                    Managers.SocialUtils.GetActive().GetLocalProfileForEdit().SubtractEnergy(1);
                                }

                                if (this.historyItem == null)
                                {
                                    // A MoveBack during loading set breakLoading, so the freshly
                                    // loaded battle is abandoned for a restart.
                                    if (this.breakLoading == true)
                                    {
                                        this.Restart();
                                    }
                                    else
                                    {
                                        this.battleLoaded = true;

                                        if (this.IsSpectator() == false) Managers.Multiplayer.MultiplayerManager.SetProgress(1, true);

                                        var isSpectator = this.IsSpectator();
                                        // If everyone was already loaded, a non-spectator was
                                        // started by CallOnLoaded, and only a spectator, which
                                        // CallOnLoaded skipped, starts here.
                                        if (this.allPlayersReady == true)
                                        {
                                            if (isSpectator == true)
                                            {
                                                this.ClearAndStart();
                                            }
                                        }
                                        else
                                        {
                                            // A spectator that loaded before the all-loaded notice
                                            // asks the manager through CallSetLoaded and starts
                                            // through CallOnLoaded when that returns true.
                                            if (isSpectator == true && Managers.Multiplayer.MultiplayerManager.CallSetLoaded(out Managers.Multiplayer.MultiplayerManager.LoadedTO to) == true)
                                            {
                                                this.CallOnLoaded(to);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Replays have no other players to wait for, so the bars are
                                    // set full and the battle starts straight away.
                                    callback(1f);
                                    this.ClearAndStart();
                                }
                            }
                            catch (UnityException)
                            {
                                if (this.gameplay != null)
                                {
                                    this.gameplay.Hide();
                                }
                                this.MoveBack(true);
                            }
                        });
                    }
                    catch (UnityException)
                    {
                        if (this.gameplay != null)
                        {
                            this.gameplay.Hide();
                        }
                        this.MoveBack(true);
                    }
                }, () =>
                {
                    if (this.gameplay != null)
                    {
                        this.gameplay.Hide();
                    }

                    this.MoveBack(true);
                }, this.matchParameters.GetAIComplexity());
            }, true, true);
        }

        /// <summary>
        /// Hands control to the battle unless a break is pending, in which case it restarts
        /// instead.
        /// </summary>
        private void ClearAndStart()
        {
            if (this.breakLoading == true)
            {
                this.Restart();
            }
            else
            {
                // The battle's own windows plus this screen are hidden and cleaned together.
                // gameplay is set to null first, so a later Break does not treat the battle as
                // belonging to this screen.
                var windows = this.gameplay.GetBattleWindows();
                windows.Add(this);

                this.gameplay = null;

                WindowSystem.HideAllAndClean(windows, () =>
                {
                    MW2.Gameplay.Battle.current.OnBattleVisible();
                    this.Hide();
                });

            }
        }
    }
}
