/*
 * Hosts the battle window: parameter passing stores the map, mode and match data, then OnLoadBegin
 * builds a Battle and runs a chained asynchronous load (optional intro movie, gameplay component,
 * battle, HUD, background, front and back map objects, particles), reporting progress from 0.05 up
 * to 1. The Battle is given OnVictory, OnDefeat, OnQuit and OnReplayComplete as callbacks. Victory
 * and defeat go to OnEndGame, which submits results and stores the drop and history item. OnQuit
 * chooses the campaign or multiplayer end flow, which shows a finish screen where one applies and
 * later unloads through UnloadPre, Hide and QuitToMenu. The showStatesResult field bridges the two
 * orders in which the server history item and the quit can arrive. LateUpdate keeps the FSR render
 * engine, the HUD camera and the inner cameras in step each frame while both HUD and background
 * exist.
 */
using ME;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;
using System;
using UnityEngine.Extensions;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Linq;
using MW2.Gameplay;
using MW2.UI.TvOS.Single.CampaignGrid;
using MW2.UI.Other.FullscreenVideo;
using MW2.Managers.Replays;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Mobile.Campaign.Campaign;
using MW2.UI.Mobile.Campaign.Victory;
using MW2.UI.Mobile.Campaign.Defeat;
using MW2.UI.Gameplay.GameplayBackground;
using MW2.UI.Mobile.Multiplayer.EndMatch;
using MW2.Managers.Notifications;
using MW2.UI.Mobile.Multiplayer.Match2x2Popup;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.EditorTools.EditorHUD;
using MW2.UI.GameplayTutorial;

namespace MW2.UI.Gameplay.Gameplay {
    public class GameplayScreen : GameplayScreenBase, IGameplayScreen {

        public Transform camerasRoot;
        /// <summary>
        /// ApplyInnerCameras receives these with false on show and on camera reset, and LateUpdate
        /// copies workCamera's orthographic size and clip planes onto each of them.
        /// </summary>
        public Camera[] innerCamerasBack;
        /// <summary>
        /// Same per-frame sync as the back cameras, but ApplyInnerCameras receives these with true.
        /// </summary>
        public Camera[] innerCamerasFront;
        public Camera[] innerCamerasFrontEditor;
        public Transform sceneLight;
        public FSREngineRenderer renderEngine;

        /// <summary>
        /// OnPreInit picks this layout preference for every mode except Editor, which gets
        /// editorPrefs.
        /// </summary>
        public WindowLayoutPreferences gamePrefs;
        public WindowLayoutPreferences editorPrefs;

        /// <summary>
        /// Found in OnInit under LayoutTag.None; the load chain, OnLoadEnd and the scale step in
        /// LateUpdate all rely on it.
        /// </summary>
        private GameplayComponent gameplay;
        /// <summary>
        /// Created midway through OnLoadBegin and set back to null by OnQuit or QuitToMenu, so
        /// LateUpdate and OnReplayComplete test it before use.
        /// </summary>
        private HUD.HUDScreen hud;
        /// <summary>
        /// Created at the very start of OnLoadBegin so the back map object can be parented into its
        /// Tag1 container later in the chain.
        /// </summary>
        private GameplayBackgroundScreen back;
        [NonSerialized]
        public EditorHUDScreen editor;
        private Database.MapBaseInfo map;
        private Battle.Mode battleMode;
        /// <summary>
        /// Always holds a callable delegate once a parameter pass has run; FillParametersPass
        /// installs a no-op.
        /// </summary>
        private Action<float> onProgress;
        private Managers.Multiplayer.MultiplayerManager.Matching.Result result;
        private Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchingParameters;
        private ServerApi.HistoryListTO.HistoryItem historyItem;
        /// <summary>
        /// Spawned instances owned by this screen; UnloadPre recycles them and sets both to null.
        /// Either stays null if its resource failed to load.
        /// </summary>
        private Database.MapMisc frontObject;
        private Database.MapMisc backObject;
        /// <summary>
        /// Pooled list taken in OnLoadBegin and given back to ListPool in UnloadPre.
        /// </summary>
        private List<Database.MapParticles> mapParticleInstances;

        /// <summary>
        /// Finish-screen builder set by EndMultiplayer. It runs either at once, when the history
        /// item is already known, or later from OnEndGame when the item arrives. Both callers clear
        /// it after running, so it runs at most once.
        /// </summary>
        private Action showStatesResult;
        /// <summary>
        /// History item of the finished match, set by OnEndGame from the server or built locally in
        /// EndCampaign; the multiplayer end flow waits until it is non-null.
        /// </summary>
        private ServerApi.HistoryListTO.HistoryItem resultHistoryItem;
        /// <summary>
        /// Drop shown on EndMatchScreen; filled by OnEndGame or, in EndCampaign, built from slot
        /// chest 1 of the refreshed profile.
        /// </summary>
        private Battle.BattleDropTO resultBattleDrop;

        public GameplayScreen() : base() { }

        /// <summary>
        /// FillParametersPass runs first because it resets onProgress, result, matchingParameters
        /// and historyItem; the lines after it then overwrite those defaults. The stored wrapper
        /// calls the given delegate directly, so the caller's onProgress must be non-null once
        /// loading starts reporting progress.
        /// </summary>
        public void OnParametersPass(Database.MapBaseInfo map, Battle.Mode mode, Action<float> onProgress, Managers.Multiplayer.MultiplayerManager.Matching.Result result, Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchingParameters) {

            this.FillParametersPass(map, mode);
            this.onProgress = (value) => { onProgress(value); };
            this.result = result;
            this.matchingParameters = matchingParameters;
            
        }

        /// <summary>
        /// Replay-capable overload. historyItem is assigned after the delegated call because that
        /// call clears it through FillParametersPass; swapping the two lines would lose the item.
        /// </summary>
        public void OnParametersPass(Database.MapBaseInfo map, Battle.Mode mode, Action<float> onProgress, Managers.Multiplayer.MultiplayerManager.Matching.Result result, Managers.Multiplayer.MultiplayerManager.Matching.Parameters matchingParameters, ServerApi.HistoryListTO.HistoryItem historyItem) {

            this.OnParametersPass(map, mode, onProgress, result, matchingParameters);
            this.historyItem = historyItem;
            
        }

        /// <summary>
        /// Resets every per-match field so that a screen reused for a new battle carries no match
        /// result, matching parameters or history item from the previous one. The no-op progress
        /// delegate lets the load chain report progress without null checks.
        /// </summary>
        public void FillParametersPass(Database.MapBaseInfo map, Battle.Mode mode) {

            this.map = map;
            this.battleMode = mode;
            this.onProgress = (p) => { };
            this.result = null;
            this.matchingParameters = null;
            this.historyItem = null;
            
        }
        
        /// <summary>
        /// Runs before layout setup, so battleMode must already be set by a parameter pass. The
        /// default gamePrefs is assigned first and replaced only in Editor mode.
        /// </summary>
        public override void OnPreInit() {
        
            base.OnPreInit();
            
            this.GetCurrentLayout().layoutPreferences = this.gamePrefs;
            if (this.battleMode == Battle.Mode.Editor) {

                this.GetCurrentLayout().layoutPreferences = this.editorPrefs;

            }
            
        }
        
        public override void OnInit() {
            
            base.OnInit();

            // The out parameter writes straight into the gameplay field; OnLoadBegin calls
            // gameplay.OnLoadBegin and would fail if no component were found.
            this.GetLayoutComponent(out this.gameplay, LayoutTag.None);
            
        }
        
        public override void OnShowBegin() {
            
            base.OnShowBegin();

            // Back cameras get false and front cameras get true; OnCameraReset repeats the same
            // pair so a camera reset leaves them in the same setup.
            this.ApplyInnerCameras(this.innerCamerasBack, false);
            this.ApplyInnerCameras(this.innerCamerasFront, true);

        }
        
        public override void OnCameraReset() {
            
            base.OnCameraReset();

            this.ApplyInnerCameras(this.innerCamerasBack, false);
            this.ApplyInnerCameras(this.innerCamerasFront, true);
            
        }

        /// <summary>
        /// Returns this screen, the HUD, the background and then every tutorial window in map
        /// order. HUD and background entries are null if this is called before OnLoadBegin has
        /// created them, and map.tutorial must be set.
        /// </summary>
        public List<WindowBase> GetBattleWindows() {

            var list = new List<WindowBase>();
            list.Add(this);
            list.Add(this.GetHUD());
            list.Add(this.back);
            var tutorialWindows = this.map.tutorial.GetWindows();
            for (int i = 0; i < tutorialWindows.Count; ++i) {
                
                list.Add(tutorialWindows[i]);
                
            }
            return list;
            
        }

        public void OnLoadBegin(System.Action callback) {

            // The new Battle object is not kept in a local variable that is used later; the nested
            // steps below read Battle.current instead. Its callbacks are this screen's victory,
            // defeat, quit and replay handlers.
            var gameplayBattle = new Battle(this.OnVictory, this.OnDefeat, this.OnQuit, this.OnReplayComplete, this.map, this.gameplay, this.renderEngine, this.battleMode, this.result, this.matchingParameters);
            this.back = this.FlowGameplayBackground();
            // Each step starts only inside the previous step's completion callback, so progress
            // rises in order: 0.05 before gameplay, 0.1 after it, 0.1 to 0.7 during the battle
            // load, 0.75 after the HUD, and 1 after all map objects.
            System.Action load = () => {
                
                this.onProgress(0.05f);
                this.gameplay.OnLoadBegin(null, () => {

                    this.onProgress(0.1f);
                    
                    // historyItem is null unless the six-argument overload was used, which lets
                    // the battle load from a stored match.
                    Battle.current.OnLoadBegin(this.historyItem, () => {

                        this.onProgress(0.7f);
                        
                        // The HUD window is created only after the battle has loaded, so HUD
                        // loading can rely on battle state.
                        this.hud = this.FlowHUD();
                        this.hud.OnLoadBegin(() => {

                            this.onProgress(0.75f);
                            
                            this.back.OnLoadBegin(() => {

                                // Loads the front map object with a reference count, spawns an
                                // instance under the layout root, copies the source transform and
                                // hooks environment visualizers when an environment exists. The
                                // resource reference is released right after spawning because the
                                // instance is what this screen keeps. The failure callback still
                                // continues the chain, leaving frontObject null.
                                System.Action<System.Action> instantiateFront = (innerCallback) => {

                                    WindowSystemResources.LoadRefCounter<Database.MapMisc>(this, this.map.preferences.frontObject, (resourceFront) => {
                                        
                                        var objectInstance = resourceFront.Spawn();
                                        objectInstance.SetParent(this.GetCurrentLayout().GetLayoutInstance().root.transform);
                                        objectInstance.SetTransformAs(resourceFront);
                                        if (Battle.current.environment != null) Battle.current.environment.InitVisualizers(objectInstance.toad);
                                        
                                        this.frontObject = objectInstance;
                                        WindowSystemResources.Unload(this, this.map.preferences.frontObject);

                                        innerCallback();

                                    }, () => {

                                        innerCallback();
                                        
                                    }, true);

                                };
                                
                                // Same pattern as the front object, but the instance is parented
                                // into the background window's Tag1 container, and no visualizers
                                // are initialised.
                                System.Action<System.Action> instantiateBack = (innerCallback) => {

                                    WindowSystemResources.LoadRefCounter<Database.MapMisc>(this, this.map.preferences.backObject, (resourceBack) => {

                                        var objectInstance = resourceBack.Spawn();
                                        objectInstance.SetParent(this.back.GetLayoutContainer(LayoutTag.Tag1));
                                        objectInstance.SetTransformAs(resourceBack);
                                        
                                        this.backObject = objectInstance;
                                        WindowSystemResources.Unload(this, this.map.preferences.backObject);

                                        innerCallback();

                                    }, () => {

                                        innerCallback();
                                        
                                    }, true);

                                };
                                
                                // Taken from the pool before the particle step runs so that it
                                // exists even for maps with no particles; UnloadPre returns it.
                                this.mapParticleInstances = ME.ListPool<Database.MapParticles>.Get();
                                System.Action<System.Action> instantiateParticles = (innerCallback) => {

                                    // A null or empty particle array skips loading and continues
                                    // straight to the final step.
                                    if (this.map.preferences.mapParticles == null || this.map.preferences.mapParticles.Length == 0) {
                                        
                                        innerCallback();
                                        return;
                                        
                                    }

                                    // Temporary pooled list of spawned particle sources, filled by
                                    // each item's loader and returned once attachment is done.
                                    var mapParticleSources = ME.ListPool<Database.MapParticles>.Get();
                                    // The first lambda is the completion step. It runs only after
                                    // every item's loader has called its continuation c, so Attach
                                    // sees all particle sources that were spawned successfully.
                                    ME.Utilities.CallInSequence<ResourceAuto>(() => {

                                        // Context passed to Attach: the front object, then the
                                        // back object. Either entry may be null if that resource
                                        // failed to load.
                                        var mapContext = ME.ListPool<Database.MapMisc>.Get();
                                        mapContext.Add(this.frontObject);
                                        mapContext.Add(this.backObject);
                                        for (int i = 0; i < mapParticleSources.Count; ++i) {

                                            mapParticleSources[i].Attach(mapContext, this.mapParticleInstances);

                                        }
                                        ME.ListPool<Database.MapMisc>.Release(mapContext);
                                        
                                        ME.ListPool<Database.MapParticles>.Release(mapParticleSources);
                                        
                                        innerCallback();
                                        
                                    }, this.map.preferences.mapParticles, (item, c) => {

                                        // Each particle asset is spawned under the battle root and
                                        // stopped at once, including children, so nothing plays
                                        // before Attach. A failed load only calls c, which drops
                                        // that item.
                                        WindowSystemResources.LoadRefCounter<Database.MapParticles>(this, item, (particles) => {

                                            var objectInstance = particles.Spawn();
                                            objectInstance.mapParticleSystem.SetParent(Battle.current.GetRoot());
                                            objectInstance.mapParticleSystem.Stop(true);

                                            mapParticleSources.Add(objectInstance);

                                            WindowSystemResources.Unload(this, item);
                                            
                                            c();

                                        }, () => {

                                            c();
                                            
                                        }, true);

                                    }, false);

                                };

                                // Order is front, then back, then particles, because the particle
                                // step reads both frontObject and backObject.
                                instantiateFront(() => {
                                    
                                    instantiateBack(() => {
                                        
                                        instantiateParticles(() => {

                                            this.onProgress(1f);
                                            
                                            if (callback != null) callback();

                                        });
                                        
                                    });
                                    
                                });

                            });

                        });

                    },
                    onProgressChanged: (Single value) => {
                        
                        // Maps the battle's own 0..1 progress into the 0.1..0.7 band, for example
                        // a battle progress of 0.5 reports 0.4.
                        this.onProgress(Mathf.Lerp(0.1f, 0.7f, value));
                        
                    });

                });

            };
            
            // An intro movie plays only outside Editor mode, and only when it exists, is valid and
            // is set to autoplay. The player can skip it, and loading starts only after the video
            // screen's completion callback.
            if (this.battleMode != Battle.Mode.Editor && this.map.preferences.movieOnStart != null && this.map.preferences.movieOnStart.IsValid() == true && this.map.preferences.movieOnStart.playAuto == true) {
                
                WindowSystem.Show<FullscreenVideoScreen>((w) => {

                    w.OnParametersPass(new MW2.UI.Other.FullscreenVideo.Parameters() {
                        skipOnPress = true,
                        resource = this.map.preferences.movieOnStart.movie,
                    }, () => {
                        
                        load();
                        
                    });
                    
                });

            } else {
                
                load();
                
            }

        }
        
        /// <summary>
        /// Must follow the completion callback of OnLoadBegin, since it uses the HUD, background,
        /// gameplay component and current battle. The editor HUD is created only when the battle is
        /// in Editor mode.
        /// </summary>
        public void OnLoadEnd() {

            this.hud.OnLoadEnd();
            this.back.OnLoadEnd();
            this.gameplay.OnLoadEnd();
            Battle.current.OnLoadEnd();

            if (Battle.current.HasMode(Battle.Mode.Editor) == true) {

                this.editor = this.FlowEditorHUD();

            }
            
        }

        public void OnVictory(int channelIdx) {
            
            // Victory and defeat share the same handling; OnEndGame reads the outcome from
            // Battle.current.results rather than from which callback fired.
            this.OnEndGame(channelIdx, Battle.current.results);
            
        }

        public void OnDefeat(int channelIdx) {

            this.OnEndGame(channelIdx, Battle.current.results);

        }

        /// <summary>
        /// Values derived from campaign state, such as whether the map is one of the first-start
        /// maps and whether it was already completed at any difficulty, are computed up front and
        /// captured by the lambdas below. A victory on a map with a map group unloads straight into
        /// the next map with no finish screen.
        /// </summary>
        public void EndCampaign(Action<WindowBase> onPlayerScreen, Action<System.Action> unload, System.Action unloadPost) {

            var results = Battle.current.results;
            
            var campaignFirstMaps = Managers.FirstStartManager.GetFirstMaps();
            bool isATestMission = campaignFirstMaps.Contains(Managers.CampaignManager.GetMapInfo().mapId);
            bool alreadyCompleted = Managers.CampaignManager.IsCompleted(Managers.CampaignManager.GetMapGroupInfo(), Managers.CampaignManager.GetMapInfo(), Managers.AIComplexity.Any);
                
            if (results.localStatus == Battle.Results.LocalStatus.Victory && this.map.campaign.mapGroup != null) {
                
                // SuppressInactive is held on during the unload and turned off before
                // StartNextMap, matching the pattern used by every unload path in this method.
                Managers.CampaignManager.SuppressInactive(true);
                unload(() => {

                    unloadPost();
                    Managers.CampaignManager.SuppressInactive(false);
                    Managers.CampaignManager.StartNextMap(this.map);

                });

            } else {

                // Builds and shows the finish screen for the non-advancing case. It runs only from
                // one of the two disconnect callbacks at the end of this method.
                Action callbackFinishScreenInner = () => {

                    // Shared continue action. It shows a loader, unloads, sets the campaign
                    // inactive and quits to the menu, then routes by platform: the campaign grid
                    // on tvOS; on Android or iPhone, the main menu default for a variant A player
                    // on an uncompleted first map, otherwise the campaign screen; the default
                    // window elsewhere.
                    Action onContinue = () => {

                        WindowSystem.ShowAsyncLoader(() => {

                            Managers.CampaignManager.SuppressInactive(true);
                            unload(() => {

                                unloadPost();
                                Managers.CampaignManager.SuppressInactive(false);
                                // Read before SetInactive runs, and captured for the campaign
                                // screen shown after QuitToMenu.
                                var mapGroupInfo = Managers.CampaignManager.GetMapGroupInfo();
                                Managers.CampaignManager.SetInactive(() => {
                                
                                    this.QuitToMenu(false, Menu.MultiplayerCustomTab.ClientType.None, () => {
                                        
                                        if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.tvOS) {

                                            WindowSystem.Show<CampaignGridScreen>();
                                            
                                        } else if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer) {

                                            if ((Managers.SocialUtils.GetActive().GetLocalProfile(0).testVariant == User.TestVariant.A
                                                 && isATestMission != false && !alreadyCompleted)) {
                                                
                                                var mainMenuScreen = WindowSystem.FindOpened<MainMenuScreen>();
                                                mainMenuScreen.MoveToDefault();

                                            } else {
                                                
                                                var campaign = WindowSystem.Show<CampaignScreen>(x => x.OnParametersPass(mapGroupInfo, null));
                                                campaign.ShowAfterAnimation();

                                            }

                                        } else {

                                            WindowSystem.ShowDefault();

                                        }

                                        WindowSystem.HideAsyncLoader();

                                    });
                                
                                }, true);
                                
                            });

                        });

                    };
                
                    // Here a victory means the map has no map group. Variant A players winning an
                    // uncompleted first map get EndMatchScreen with a locally built drop and
                    // history item; everyone else gets VictoryScreen.
                    if (results.localStatus == Battle.Results.LocalStatus.Victory) {

                        if ((Managers.SocialUtils.GetActive().GetLocalProfile(0).testVariant == User.TestVariant.A
                             && isATestMission != false && !alreadyCompleted)) {
                            
                            Managers.NetworkManager.GetProfile(profileResponse => {

                                // A failed profile fetch shows the login error for the response
                                // and restarts the game once it is dismissed.
                                if (profileResponse.WithError() == true) {

                                    Social.Login.LoginScreen.ShowErrorByResponse(profileResponse.error, () => {
                                        
                                        Managers.GameManager.Restart();
                                        
                                    });

                                } else {

                                    // The refreshed profile is stored before reading slot chest 1,
                                    // so the drop mirrors the chest the server now reports.
                                    Managers.SocialUtils.GetActive().SetLocalProfile(profileResponse.data);

                                    var newSlotChest = Managers.SocialUtils.GetActive().GetLocalProfile().chests.GetSlotChest(1);                                

                                    this.resultBattleDrop = new Battle.BattleDropTO();                                
                                    this.resultBattleDrop.slotChest = new ServerApi.ChestsTO.BaseTO();
                                    this.resultBattleDrop.slotChest.id = newSlotChest.id;
                                    this.resultBattleDrop.slotChest.clientId = newSlotChest.clientId;
                                    this.resultBattleDrop.slotChest.ready = newSlotChest.ready;
                                
                                    this.resultHistoryItem = new ServerApi.HistoryListTO.HistoryItem(Battle.current.results);

                                    var endMatch = WindowSystem.Show<EndMatchScreen>(x => x.OnParametersPass(Battle.current.results, this.resultBattleDrop, this.resultHistoryItem, onContinue));
                                    onPlayerScreen(endMatch);

                                }

                            });
                            
                        } else {

                            var victory = WindowSystem.Show<VictoryScreen>(x => x.OnParametersPass(onContinue));
                            onPlayerScreen(victory);

                        }

                    } else {

                        // The first callback retries the same map, wrapping StartMap in the loader
                        // and the SuppressInactive toggle; the second is the shared continue
                        // action.
                        var defeat = WindowSystem.Show<DefeatScreen>(x => x.OnParametersPass(() => {

                            WindowSystem.ShowAsyncLoader(() => {

                                Managers.CampaignManager.SuppressInactive(true);
                                unload(() => {

                                    unloadPost();
                                    Managers.CampaignManager.SuppressInactive(false);
                                    Managers.CampaignManager.StartMap();
                                    WindowSystem.HideAsyncLoader();

                                });

                            });
                        
                        }, onContinue));
                        onPlayerScreen(defeat);
                        
                    }

                };

                // The finish screen appears only through matching-parameter callbacks after a
                // disconnect. On defeat the callback is invoked before the screen. On victory the
                // callback receives the screen as its continuation. If the outcome has no matching
                // callback, this method shows nothing further.
                if (this.matchingParameters.onDefeat != null && results.localStatus == Battle.Results.LocalStatus.Defeat) {
                    
                    Managers.Multiplayer.MultiplayerManager.Disconnect(() => {
                
                        this.matchingParameters.onDefeat();
                        callbackFinishScreenInner();

                    }, true);
                    
                } else if (this.matchingParameters.onVictory != null && results.localStatus == Battle.Results.LocalStatus.Victory ) {
                    
                    Managers.Multiplayer.MultiplayerManager.Disconnect(() => {
                
                        this.matchingParameters.onVictory(() => {
                            
                            callbackFinishScreenInner();
                            
                        });

                    }, true);

                }
                
            }

        }

        /// <summary>
        /// Rematch is attempted only when the history item's matcher equals 4. rematchPaired opens
        /// the 2x2 popup with the room's matching parameters. Confirming it unloads, quits to the
        /// menu and opens WaitingScreen with those parameters. The end-match screen's rematch state
        /// is cancelled in every case.
        /// </summary>
        private void DoRematch(Action<Action> unload, Action unloadPost, WindowBase playerScreen) {

            var endMatchScreen = playerScreen.GetWindow<EndMatchScreen>();
            if (this.resultHistoryItem.matcher == 4) {
                var rematchPaired = new Action<Menu.MultiplayerCustomTab.ClientType>(clientType => {

                    var parameters = Managers.CustomGameManager.GetRoom().matchingParameters;
                    var modeSelectScreen = WindowSystem.Show<Match2x2PopupScreen>(w => w.OnParametersPass(clientType, parameters, () => {

                        unload(() => {

                            unloadPost();
                            this.QuitToMenu(false, Menu.MultiplayerCustomTab.ClientType.None, () => {

                                WindowSystem.Show<WaitingScreen>(win => win.OnParametersPass(parameters));

                            });

                        });

                    }));
                    modeSelectScreen.ShowHeroes();
                    endMatchScreen.OnRematchCancel();

                });
                
                // With no incoming rematch notification this client becomes the host. It destroys
                // the current room, creates a new one with the same matching parameters, waits for
                // a pair, fills slot 0 with the local profile and invites the player read from the
                // end-match screen. With a notification it joins that room instead, using the
                // notification's client type.
                var nt = endMatchScreen.GetRematchNotification();
                if (nt == null) {
                    
                    var customGameInviteUserInfo = endMatchScreen.GetRematchUserInfo();
                    endMatchScreen.OnRematchRequested();

                    Managers.CustomGameManager.DestroyCurrentRoom(() => {

                        Managers.CustomGameManager.CreateRoom(this.matchingParameters, () => {

                            Debug.Log("Room created");
                            
                            // The same timeout value goes to both the pairing wait and the invite,
                            // so the two expire together.
                            int timeout = 1;
                            // The pairing wait is registered before the slot is filled and the
                            // invite is sent, so a fast reply from the invited player is not
                            // missed.
                            endMatchScreen.RematchWaitingForPair(timeout, () => {

                                Debug.Log("Paired (Host)");
                                rematchPaired(Menu.MultiplayerCustomTab.ClientType.Host);

                            }, () => {

                                Debug.LogWarning("User cancelled or timeout");
                                endMatchScreen.OnRematchCancel();

                            });

                            var customRoom = Managers.CustomGameManager.GetRoom();
                            customRoom.SetMeAsHost();

                            var profile = Managers.SocialUtils.GetActive().GetLocalProfile();
                            customRoom.GetSlot(0).Fill(new Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo(profile, profile.heroClientId, profile.GetHeroItem().level, profile.GetSkinIndex(profile.heroClientId), profile.GetSkinBuildingIndex(profile.heroClientId)));
                            
                            Managers.CustomGameManager.SendInvite(customGameInviteUserInfo.userInfo.userId, customGameInviteUserInfo.userInfo.name, timeout);


                            endMatchScreen.OnRematchRoomCreated();

                        }, () => {

                            Debug.LogError("Failed to create room");
                            endMatchScreen.OnRematchCancel();

                        });

                    });
                    
                } else {

                    // Joins with an empty invited user id. Joining goes ahead only when the check
                    // has no error and reports isLike; any other answer cancels the rematch.
                    var customInvitedUserId = string.Empty;
                    var roomId = nt.GetRoomId();
                    Managers.NetworkManager.CanJoinCustom(roomId, customInvitedUserId, resp => {

                        if (resp.WithError() == false && resp.data.isLike == true) {

                            Managers.CustomGameManager.JoinRoom(resp.data.host, resp.data.port, roomId, nt.GetClientType(), customInvitedUserId, () => {
                                
                                Debug.Log("Paired (Client)");
                                rematchPaired(nt.GetClientType());
                                endMatchScreen.OnRematchCancel();

                            }, (r) => {
                                
                                Debug.LogError("Failed to join room");
                                endMatchScreen.OnRematchCancel();

                            });

                        } else {

                            Debug.LogError("Failed to join room");
                            endMatchScreen.OnRematchCancel();

                        }

                    });
                    
                }
                
            }

        }

        /// <summary>
        /// Packs the finish-screen flow into showStatesResult. A forced quit skips it and goes
        /// through ForceQuitToMenuWithMessage. Otherwise it runs now if the server history item is
        /// already known; if not, OnEndGame runs it when the item arrives.
        /// </summary>
        public void EndMultiplayer(Action<WindowBase> onPlayerScreen, Action<System.Action> unload, System.Action unloadPost, bool forced) {
        
            this.showStatesResult = () => {
                
                var results = Battle.current.results;

                // Computed when the lambda runs, which may be after OnEndGame, so the results
                // reflect the final battle state.
                var hasDefeatCallback = (this.matchingParameters.onDefeat != null && results.localStatus == Battle.Results.LocalStatus.Defeat);
                var hasVictoryCallback = (this.matchingParameters.onVictory != null && results.localStatus == Battle.Results.LocalStatus.Victory);

                var isSkirmish = Managers.CampaignManager.IsSkirmishActive();
                var eTestMission = false;
                var eTestCompletedOnNormal = false;
                if (isSkirmish == true) {

                    // Skirmish-only routing flags: whether this is one fixed map id, and whether
                    // that map was completed on Normal difficulty.
                    eTestMission = (Managers.CampaignManager.GetMapInfo().mapId == 1002);
                
                    eTestCompletedOnNormal = Managers.CampaignManager.IsCompleted(Managers.CampaignManager.GetMapGroupInfo(), Managers.CampaignManager.GetMapInfo(), Managers.AIComplexity.Normal);

                }
                
                WindowBase playerScreen = null;
                // playerScreen is declared before Show so the continue lambda can read the window
                // it belongs to; the lambda runs only after the user acts, by which time Show has
                // returned.
                playerScreen = WindowSystem.Show<EndMatchScreen>(x => x.OnParametersPass(Battle.current.results, this.resultBattleDrop, this.resultHistoryItem, () => {

                    var endM = playerScreen.GetWindow<EndMatchScreen>();
                    EndMatchScreen.Result result = endM.result;

                    // Rematch keeps the battle loaded and the screen open. Every other result
                    // shows a loader, unloads, disconnects and then acts on the captured result.
                    if (result == EndMatchScreen.Result.Rematch) {
                        
                        this.DoRematch(unload, unloadPost, playerScreen);
                        
                    } else {

                        WindowSystem.ShowAsyncLoader(() => {
                        
                            unload(() => {
                            
                                unloadPost();
                                Managers.Multiplayer.MultiplayerManager.Disconnect(() => {

                                    switch(result) {
                                            
                                        // Continue notifies the matching-parameter callback for
                                        // the outcome, with an empty continuation on victory. It
                                        // then quits to the menu with the first argument true and,
                                        // in skirmish, routes variant E players on the uncompleted
                                        // fixed map to the main menu and everyone else to the last
                                        // campaign group.
                                        case EndMatchScreen.Result.Continue:
                                            if(hasDefeatCallback)
                                            {
                                                this.matchingParameters.onDefeat();
                                            }else if(hasVictoryCallback)
                                            {
                                                this.matchingParameters.onVictory(() => {});
                                            }
                                            
                                            this.QuitToMenu(true, clientType: Menu.MultiplayerCustomTab.ClientType.None, callback: () => {
                                                
                                                if (isSkirmish == true) {

                                                    if (Managers.SocialUtils.GetActive().GetLocalProfile().testVariant == User.TestVariant.E 
                                                        && eTestMission != false && !eTestCompletedOnNormal) {
                                                        
                                                        var mainMenuScreen = WindowSystem.FindOpened<MainMenuScreen>();
                                                        mainMenuScreen.MoveToDefault();

                                                    } else {
                                                        
                                                        var mapGroupInfo = Managers.CampaignManager.GetLastCampaignMapInfo();
                                                        var instance = WindowSystem.Show<CampaignScreen>(xw => xw.OnParametersPass(mapGroupInfo, null));
                                                        instance.ShowAfterAnimation();
                                                        
                                                    }

                                                }

                                                WindowSystem.HideAsyncLoader();
                                            });
                                            break;
                                        // Replay marks the history item as server-stored and
                                        // reopens it through WaitingScreen without calling
                                        // QuitToMenu.
                                        case EndMatchScreen.Result.Replay:
                                            this.resultHistoryItem.storageType = ReplayStorageBase.StorageType.Server;
                                            WindowSystem.Show<WaitingScreen>(w => w.OnParametersPass(this.resultHistoryItem));
                                            WindowSystem.HideAsyncLoader();
                                            break;
                                            
                                        // Rematch has already been sent to DoRematch above, so
                                        // nothing remains to do here.
                                        case EndMatchScreen.Result.Rematch:
                                            break;
                                        
                                    }

                                }, true);

                            });
                            
                        });
                        
                    }
                    
                }));
                onPlayerScreen(playerScreen);

            };

            if (forced == true) {
                
                // Passes the default localization key and treats a disconnect defeat status as the
                // status to check.
                this.ForceQuitToMenuWithMessage(default(LocalizationKey), Battle.Results.DefeatStatus.Disconnect);
                
            } else if (this.resultHistoryItem != null) {
                
                this.showStatesResult();
                this.showStatesResult = null;
                
            }
        }

        /// <summary>
        /// Reads the local player's defeat status before disconnecting. It then unloads, hides this
        /// window, and runs the disconnect flow function only when that status equals checkStatus.
        /// showStatesResult is cleared so a late history item from OnEndGame cannot open a finish
        /// screen after this quit.
        /// </summary>
        public void ForceQuitToMenuWithMessage(LocalizationKey messageKey, Battle.Results.DefeatStatus checkStatus) {

            UnityEngine.Debug.LogWarning("ForceQuitToMenuWithMessage: " + checkStatus);
            
            WindowSystem.ShowAsyncLoader(() => {
                
                var playerStatus = Battle.current.players.firstLocalPlayer.defeatStatus;
                
                Managers.Multiplayer.MultiplayerManager.Disconnect(() => {

                    this.UnloadPre(() => {

                        this.UnloadPost();

                    });

                    this.Hide();

                    if (playerStatus == checkStatus) {

                        this.FlowFunctionOnDisconnectFunction();

                    }

                    this.showStatesResult = null;
                    
                    this.QuitToMenu(false, Menu.MultiplayerCustomTab.ClientType.None, () => {

                        WindowSystem.HideAsyncLoader();

                    });

                }, true);

            });
            
        }

        public void OnReplayComplete() {
            
            // Replays can finish after the HUD is torn down, so the null check keeps this a no-op
            // then.
            if (this.hud != null) this.hud.OnReplayComplete();
            
        }
        /// <summary>
        /// Tears the HUD down at once, which makes the HUD check in QuitToMenu skip it later.
        /// unload chains UnloadPre, UnloadPost and Hide before its callback. unloadPost hides and
        /// removes whichever finish screen the end flows reported through their onPlayerScreen
        /// callback into the captured playerScreen.
        /// </summary>
        public void OnQuit(bool forced) {

            var results = Battle.current.results;
            
            this.hud.OnUnload();
            this.hud.Hide();
            this.hud = null;
            
            WindowBase playerScreen = null;
            
            Managers.AudioManager.Play(this.map.audio.battleEnd);
            System.Action onComplete = () => {

                System.Action<System.Action> unload = (callback) => {

                    this.UnloadPre(() => {

                        this.UnloadPost();

                        this.Hide(() => {

                            if (callback != null) callback();

                        });

                    });

                };

                System.Action unloadPost = () => {

                    if (playerScreen != null) {

                        playerScreen.Hide();
                        WindowSystem.RemoveFunction(playerScreen);
                        playerScreen = null;
                        
                    }
                    
                };
                
                // In a custom room the room moves to the finish-screen state first. Spectators
                // skip finish screens entirely: they disconnect, unload and return to the menu,
                // and the method returns early.
                if (Managers.CustomGameManager.IsInRoom() == true) {
                    
                    Managers.CustomGameManager.GetRoom().SetState(Managers.CustomGameManager.Room.RoomState.FinishScreen);
                    if (Managers.CustomGameManager.GetRoom().localClientType == Menu.MultiplayerCustomTab.ClientType.Spectator) {
                        
                        WindowSystem.ShowAsyncLoader(() => {

                            Managers.Multiplayer.MultiplayerManager.Disconnect(() => {
                                
                                Managers.CampaignManager.SuppressInactive(true);
                                unload(() => {

                                    unloadPost();
                                    Managers.CampaignManager.SuppressInactive(false);
                                    
                                    this.QuitToMenu(false, Menu.MultiplayerCustomTab.ClientType.None, () => {

                                        WindowSystem.HideAsyncLoader();

                                    });

                                });

                            }, true);

                        });
                        
                        return;
                        
                    }
                    
                }
                
                // A forced quit always takes the multiplayer path, even while a campaign is
                // active, so it reaches the forced branch in EndMultiplayer.
                if (Managers.CampaignManager.IsActive() == true && forced == false) {
                    
                    this.EndCampaign((p) => { playerScreen = p; }, unload, unloadPost);
                    
                } else {
                    
                    this.EndMultiplayer((p) => { playerScreen = p; }, unload, unloadPost, forced);
                    
                }

            };
            
            // An outro movie plays only on victory and only when valid and set to autoplay. Unlike
            // the intro it cannot be skipped by pressing, and the end flow starts only when the
            // video completes.
            if (results.localStatus == Battle.Results.LocalStatus.Victory && this.map.preferences.movieOnEnd != null && this.map.preferences.movieOnEnd.IsValid() == true && this.map.preferences.movieOnEnd.playAuto == true) {

                WindowSystem.Show<FullscreenVideoScreen>((w) => {

                    w.OnParametersPass(new MW2.UI.Other.FullscreenVideo.Parameters() {
                        skipOnPress = false,
                        resource = this.map.preferences.movieOnEnd.movie,
                    }, () => {
                    
                        onComplete();
                    
                    });
                
                });

            } else {

                onComplete();

            }
        }

        /// <summary>
        /// Hides the HUD and background if they are still up and marks the local profile Online,
        /// then refetches the profile. On success it cleans up the game, disconnects, shows the
        /// main menu on Android or iPhone or the default window elsewhere, and cleans up
        /// multiplayer before invoking the callback. A failed fetch shows the login error and
        /// restarts instead, and the callback is not invoked.
        /// </summary>
        public void QuitToMenu(bool showWarSpirits = false, Menu.MultiplayerCustomTab.ClientType clientType = Menu.MultiplayerCustomTab.ClientType.None, System.Action callback = null) {
            
            if (this.hud != null) {

                this.hud.OnUnload();
                this.hud.Hide();
                this.hud = null;

            }
            if (this.back != null) {

                this.back.Hide();

            }
            
            Managers.SocialUtils.GetActive().GetLocalProfileForEdit().SetState(UserState.Online);

            System.Action onProfileResponse = () => {
                
                Managers.GameManager.CleanUp(() => {
                    
                    Managers.Multiplayer.MultiplayerManager.Disconnect(() => {
                        
                        if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer) {

                            WindowSystem.Show<MainMenuScreen>();

                        } else {
                        
                            WindowSystem.ShowDefault();

                        }

                        Managers.Multiplayer.MultiplayerManager.CleanUp();
                        
                        if (callback != null) callback();
                        
                    }, true);

                });

            };

            Managers.NetworkManager.GetProfile(profileResponse => {

                if (profileResponse.WithError() == true) {
                    
                    Social.Login.LoginScreen.ShowErrorByResponse(profileResponse.error, () => {
                
                        Managers.GameManager.Restart();

                    });

                } else {
                    
                    Managers.SocialUtils.GetActive().SetLocalProfile(profileResponse.data);

                    onProfileResponse();
                    
                }

            });
            
        }
        
        private void OnEndGame(int channelIdx, Battle.Results results) {

            // No result is submitted for Editor battles or when no battle is current.
            if (Battle.current == null || Battle.current.HasMode(Battle.Mode.Editor) == true) return;

            // The first callback stores whatever drop the server returns. The second handles the
            // history item: it saves the replay, marks winners, stores the item, uploads a preview
            // and runs any pending finish screen.
            Managers.Multiplayer.MultiplayerManager.EndGame(channelIdx, Battle.current.results, (battleDrop) => {
                
                this.resultBattleDrop = battleDrop;

            }, (historyItem) => {
                
                this.SaveLocalGameReplay(historyItem);

                // Winner colours come from history players flagged as winners, each cast through
                // byte to PlayerColor. For example, if the winners have colours 2 and 3, every
                // battle player whose info.color is 2 or 3 gets stats.winner set.
                var winnerColors = historyItem.players.Where(x => x.win == true).Select(x => (Database.RaceInfo.PlayerColor)(byte)x.playerInfo.color);
                var winnerPlayers = Battle.current.players.players.Where(x => winnerColors.Contains(x.info.color) == true).ToList();
                foreach (var winnerPlayer in winnerPlayers) {

                    winnerPlayer.stats.winner = true;

                }

                this.resultHistoryItem = historyItem;

                // Uploads the battle's screenshot as the preview for this match id.
                Managers.NetworkManager.SetGamePreview(this.resultHistoryItem.matchId, Battle.current.screenshots.GetScreenshot());

                // If EndMultiplayer ran before the history item existed, its deferred finish
                // screen runs now; clearing the field keeps it from running again.
                if (this.showStatesResult != null) {
                    
                    this.showStatesResult();
                    this.showStatesResult = null;
                    
                }

                Managers.AchievementManager.ProcessAchievements(historyItem);
                Managers.TasksManager.OnGameEnd(historyItem);
                
                // Campaign, skirmish and non-multiplayer battles are quit locally here, with the
                // arguments false and true, once results are recorded.
                if (Managers.CampaignManager.IsActive() == true || Managers.CampaignManager.IsSkirmishActive() == true || Battle.current.parameters.common.isMultiplayer == false) {

                    Battle.current.Quit(false, true);

                }
                
            });

        }

        private void SaveLocalGameReplay(ServerApi.HistoryListTO.HistoryItem historyItem) {
            
        }

        /// <summary>
        /// Particles are stopped and recycled before the pooled list is returned. Front and back
        /// are recycled only when they were loaded.
        /// </summary>
        public void UnloadPre(Action callback) {
            
            // The cleanup runs only after GameManager finishes closing the battle, and the
            // callback is invoked last.
            Managers.GameManager.CloseBattle(() => {

                if (this.mapParticleInstances != null) {
                
                    for (int i = 0; i < this.mapParticleInstances.Count; ++i) {

                        var instance = this.mapParticleInstances[i];
                        instance.Stop();
                        instance.Recycle();

                    }
                    
                }

                if (this.frontObject != null) this.frontObject.Recycle();
                if (this.backObject != null) this.backObject.Recycle();
                // Clearing both fields means a repeated unload cannot recycle the same instances
                // twice.
                this.frontObject = null;
                this.backObject = null;

                ME.ListPool<Database.MapParticles>.Release(this.mapParticleInstances);
                this.mapParticleInstances = null;

                callback();
                
            });
        }

        public void UnloadPost() {
            
        }

        public Transform GetSceneLight() {
        
            return this.sceneLight;
        
        }
        
        public MW2.UI.Gameplay.HUD.HUDScreen GetHUD() {
        
            // Null before the HUD is created during loading and again after OnQuit or QuitToMenu
            // tear it down.
            return this.hud;
            
        }
        
        public UnityEngine.UI.Windows.Components.ImageComponent GetBackground() {
        
            // Requires the background window, which exists from the start of OnLoadBegin.
            return this.back.GetImageComponent();
            
        }
        
        public void LateUpdate() {
        
            // Unity overloads equality so a destroyed component compares equal to null; the
            // following checks keep the sync off until loading has created both background and
            // HUD, and after the HUD is torn down.
            if (this == null) return;
            if (this.back == null) return;
            if (this.hud == null) return;
            
            {
                
                // For FSR
                this.transform.position = Vector3.zero;

                // The orthographic size is reused as a depth offset and as the clip size. For
                // example, a size of 5 with a local z of 0 gives renderEngine.depth 5, and the
                // layout root's z is also set to 5.
                var fov = this.workCamera.orthographicSize;

                this.renderEngine.depth = this.transform.localPosition.z + fov;
                this.renderEngine.SetAdditiveCameraClipSize(fov);
                
				{
					
					var instance = this.GetCurrentLayout().GetLayoutInstance();
					var rootPosition = instance.root.transform.localPosition;
					rootPosition.z = fov;
					instance.root.transform.localPosition = rootPosition;
					
					// The canvas scaler's reference resolution becomes the render engine's UI
					// size, so UI is laid out at the authored resolution.
					var loadedResolution = instance.canvasScaler.referenceResolution;
					
					this.renderEngine.SetUISize(loadedResolution.x, loadedResolution.y);
				
					// Update camera and all dependencies children
					this.workCamera = this.renderEngine.camera;
					instance.canvas.worldCamera = this.workCamera;

				}

            }
            
            {

                // The HUD camera and every inner camera copy the orthographic size and both clip
                // planes from workCamera, so all layers frame the same view.
                this.hud.workCamera.orthographicSize = this.workCamera.orthographicSize;
                this.hud.workCamera.farClipPlane = this.workCamera.farClipPlane;
                this.hud.workCamera.nearClipPlane = this.workCamera.nearClipPlane;
                
                for (int i = 0; i < this.innerCamerasBack.Length; ++i) {
                        
                    var innerCamera = this.innerCamerasBack[i];
                    innerCamera.orthographicSize = this.workCamera.orthographicSize;
                    innerCamera.farClipPlane = this.workCamera.farClipPlane;
                    innerCamera.nearClipPlane = this.workCamera.nearClipPlane;
                
                }

                for (int i = 0; i < this.innerCamerasFront.Length; ++i) {
                        
                    var innerCamera = this.innerCamerasFront[i];
                    innerCamera.orthographicSize = this.workCamera.orthographicSize;
                    innerCamera.farClipPlane = this.workCamera.farClipPlane;
                    innerCamera.nearClipPlane = this.workCamera.nearClipPlane;
                
                }
                
                if (this.renderEngine != null) {

                    // One gameplay scale drives this window, the background and the render engine
                    // together. For example, a scale of 1.5 sets both local scales to (1.5, 1.5,
                    // 1.5) and passes 1.5 as the scale factor.
                    var scale = this.gameplay.GetGameplayScale();

                    this.transform.localScale = Vector3.one * scale;
                    this.back.transform.localScale = Vector3.one * scale;
                
                    this.renderEngine.SetScaleFactor(scale);

                }
                
            }
            
        }

    }

}
