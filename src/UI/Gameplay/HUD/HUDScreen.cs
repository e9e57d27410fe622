/*
 * Runs the in-battle HUD: it fetches its layout components, builds one pooled building menu per
 * local player, wires hero skill panels and the army percent chooser, and runs the pre-start
 * countdown. OnInit pauses the screen; OnLoadEnd then sets up players and skills and either starts
 * the StartCount coroutine, which resumes when the battle has started, or resumes at once in
 * editor mode. Building menus follow battle input events: selecting a point subscribes to that
 * point's base module events and shows the menu, and resetting it unsubscribes. Pooled lists are
 * borrowed into the shared buildings field only for the length of each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Database.Managers;
using MW2.Database.Map;
using MW2.UI.Character.Chooser;
using MW2.UI.Menu.PopupMenu;
using MW2.Gameplay;
using MW2.Gameplay.HUD.Components;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Input;
using MW2.Gameplay.Modules.Mods;
using MW2.Gameplay.Scene;
using MW2.Managers;
using MW2.Managers.Input;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using Application = UnityEngine.Application;

namespace MW2.UI.Gameplay.HUD {
	using Input = MW2.Managers.Input.Manager;
	
	public class HUDScreen : HUDScreenBase {
		
		/// <summary>
		/// Passed to ApplyInnerCameras with false on show and after each camera reset;
		/// innerCamerasFront gets the same with true.
		/// </summary>
		public Camera[] innerCamerasBack;
		public Camera[] innerCamerasFront;
		public Camera effectCamera;
		
		/// <summary>
		/// Countdown labels indexed by whole seconds left; a second count beyond the last index
		/// falls back to a plain number in StartCount.
		/// </summary>
		public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey[] keyCountLocalization;
		
		private HUDControllerComponent controller;
		private PercentChooser percent;
		private PlayersBarComponent playersBar;
		private BuildingMenuComponent buildingMenuSource;
		private RectTransform buildingMenuRect;
		private HeroSkillsComponent heroSkills1Player;
		private CounterComponent counter;
		private TimeComponent timeToEndGame;
		private ButtonLongPressComponent openMenuButton;
		private TextComponent openMenuButtonHint;
		private ButtonComponent openEmotionsButton;
		private ReplayComponent replayComponent;
		public NetworkConnection networkConnection;
		private TipsComponent tipsComponent;
		/// <summary>
		/// Containers looked up from tags in OnInit, in the same order, so a corner index in
		/// InitPlayers selects tags[index].
		/// </summary>
		private WindowLayoutElement[] heroLayouts;
		/// <summary>
		/// Rebuilt by InitPlayers with one view per player in the battle; ApplyBattleFlags and
		/// OnEmotionsAction iterate it.
		/// </summary>
		public List<HeroInfoComponent> activeHeroViews;
		/// <summary>
		/// Holds a pooled list only while a menu is being rebuilt; it is released back to
		/// ME.ListPool right after use.
		/// </summary>
		private List<BuildingInfo> buildings;
		private WindowLayoutElement percentContainer;
		private WindowLayoutElement gameplayContainer;
		private WindowLayoutElement quitContainer;
		private WindowLayoutElement replayContainer;
		private WindowLayoutElement counterContainer;
		private WindowLayoutElement buildingMenuContainer;
#pragma warning disable
		/// <summary>
		/// Order matters: InitPlayers maps RightBottom, LeftBottom, LeftTop and RightTop to indexes
		/// 0 to 3 of this array.
		/// </summary>
		public LayoutTag[] tags = new[] { LayoutTag.Tag6, LayoutTag.Tag11, LayoutTag.Tag12, LayoutTag.Tag13 };
#pragma warning restore
		
		/// <summary>
		/// One building menu per local player, filled by InitBuildingMenus and emptied by
		/// DeinitBuildingMenus; the other menu methods look menus up here by player.
		/// </summary>
		private readonly ME.SimpleDictionary<Player, BuildingMenuComponent> builginBuildingMenus =
			new ME.SimpleDictionary<Player, BuildingMenuComponent>(binWidth: 4);

		
		/// <summary>
		/// Seconds the long-press hint stays visible after it finishes appearing.
		/// </summary>
		public float openMenuButtonHintHideDelay = 1f;

		public class OnBuildingMenuShown : ME.Events.SimpleEvent<BuildingMenuComponent> {}
		/**
		 * @var {OnBuildingMenuShown} - Event occurs when Building Menu is shown
		 */
		public HUDScreen.OnBuildingMenuShown onBuildingMenuShown = new HUDScreen.OnBuildingMenuShown();

		public class OnBuildingMenuHidden : ME.Events.SimpleEvent<BuildingMenuComponent> {}
		/**
		 * @var {OnBuildingMenuHidden} - Event occurs when Building Menu is hidden
		 */
		public HUDScreen.OnBuildingMenuHidden onBuildingMenuHidden = new HUDScreen.OnBuildingMenuHidden();

		/// <summary>
		/// Tag object under which building menu tweens are grouped, so TryToHideBuildingMenu can
		/// cancel them before hiding.
		/// </summary>
		private readonly object buildingMenuTag = new object();

		/// <summary>
		/// Scale the gameplay and background roots start at when the countdown begins; StartCount
		/// eases it down to zoomToScale as the start nears.
		/// </summary>
		public float zoomFromScale = 1.2f;
		public float zoomToScale = 1f;
		public ME.Ease.Type zoomEase;
		
		public void AddTips(Transform pivot,
			                 BuildingInfo buildingInfo, 
			                 bool showDelta) {

			// Tips are projected using both this HUD's camera and the battle root window's camera,
			// so Battle.current must be set when this is called.
			this.tipsComponent.Add(pivot, 
			                        this.workCamera, 
			                        Battle.current.GetRoot().GetWindow().workCamera, 
			                        buildingInfo.parameters.tips, 
			                        showDelta);
			
		}
		
		public void AddTips(Transform pivot,                             
			                 int unitsCount) {

			this.tipsComponent.Add(pivot, 
				                    this.workCamera, 
				                    Battle.current.GetRoot().GetWindow().workCamera, 
				                    unitsCount);
			
		}

		public override void OnInit() {
			
			// Called before base.OnInit, so this screen is registered even if a later step throws.
			ME.WeakReferenceInfo.Register(this);
			
			base.OnInit();
			
			this.GetLayoutComponent(out this.controller);
			this.GetLayoutComponent(out this.percent);
			this.GetLayoutComponent(out this.playersBar);
			this.GetLayoutComponent(out this.heroSkills1Player, LayoutTag.Tag10);
			this.GetLayoutComponent(out this.counter);
			this.GetLayoutComponent(out this.timeToEndGame);
			this.GetLayoutComponent(out this.openMenuButton, LayoutTag.Tag16);
			this.GetLayoutComponent(out this.openMenuButtonHint, LayoutTag.Tag21);
			this.GetLayoutComponent(out this.openEmotionsButton, LayoutTag.Tag20);
			this.GetLayoutComponent(out this.networkConnection);
			this.GetLayoutComponent(out this.replayComponent);
			this.GetLayoutComponent(out this.tipsComponent);
			
			this.percentContainer = this.GetLayoutContainer(LayoutTag.Tag2);
			this.gameplayContainer = this.GetLayoutContainer(LayoutTag.Tag10);
			this.quitContainer = this.GetLayoutContainer(LayoutTag.Tag7);
			this.replayContainer = this.GetLayoutContainer(LayoutTag.Tag9);
			this.counterContainer = this.GetLayoutContainer(LayoutTag.Tag14);
			
			// Mobile builds use a separate building menu prefab from the database; every other
			// platform uses the desktop one.
			if (WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.IPhonePlayer 
				 || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android) {
				this.buildingMenuSource = DatabaseManager.GetSource<BuildingMenuComponent>(x => x.buildingMenuMobile);
			} else {
				this.buildingMenuSource = DatabaseManager.GetSource<BuildingMenuComponent>(x => x.buildingMenu);
			}
			this.buildingMenuContainer = this.GetLayoutContainer(LayoutTag.Tag5);
			// Its world z is copied onto each menu in ShowBuildingMenu so menus stay in the
			// container's plane.
			this.buildingMenuRect = this.GetLayoutContainer(LayoutTag.Tag5).transform as RectTransform;


			// Both callbacks are set; which one opens the menu depends on the
			// longPressOnSettingsButton user setting.
			if (this.openMenuButton != null) {
				this.openMenuButton.SetLongPressCallback(this.OnOpenMenuButtonLongPress);
				this.openMenuButton.SetCallback(this.OnOpenMenuButtonClick);
			}

			if (this.openEmotionsButton != null) {
				this.openEmotionsButton.SetCallback(this.OnEmotionsAction);
			}
			
			var count = this.tags.Length;
			this.heroLayouts = new WindowLayoutElement[count];
			for (int i = 0; i < count; ++i) {
				
				this.heroLayouts[i] = this.GetLayoutContainer(this.tags[i]);
				
			}

			// Without a running battle the screen stops here: no input listeners, no Start key
			// callback, no building menus, and no Pause.
			if (Battle.current == null) {
				return;
			}

			if (Battle.current.input != null) {
				
				Battle.current.input.onHideBuildingMenu.AddListener(this.OnResetPoint);
				Battle.current.input.onShowBuildingMenu.AddListener(this.OnSelectPoint);
				Battle.current.input.onToggleBuildingMenu.AddListener(this.OnTogglePoint);
				Battle.current.input.onTryToHideBuildingMenu.AddListener(this.TryToHideBuildingMenu);
				
			}
			
			// The Start key opens the pause menu through OnOptionKey; OnDeinit removes this
			// callback.
			Input.AddCallback(InputPlayerIndex.Main, Input.InputKey.Start, this.OnOptionKey);

			this.percent.SetCallback(this.OnPercentChanged);

			this.controller.Show();
			this.counterContainer.Show();
			this.GetLayoutContainer(LayoutTag.Tag1).gameObject.SetActive(true);

			this.InitBuildingMenus();
			
			// Keeps the HUD paused until StartCount finishes, or until OnLoadEnd resumes it
			// directly in editor mode.
			this.Pause();

		}
		
		public void OnReplayComplete() {
			
			this.replayComponent.OnReplayComplete();
			
		}

		/// <summary>
		/// Prewarms the pool with exactly one menu per local player, then spawns one for each and
		/// keys it by that player.
		/// </summary>
		private void InitBuildingMenus() {
			
			var players = Battle.current.players.localPlayers;
			this.buildingMenuSource.CreatePool(players.Length, this.buildingMenuContainer.transform);
			for (int i = 0; i < players.Length; ++i) {
				
				var menu = this.buildingMenuSource.Spawn();
				this.buildingMenuContainer.RegisterSubComponent(menu);
				menu.SetParent(this.buildingMenuContainer);
				menu.SetTransformAs(this.buildingMenuSource);
				this.builginBuildingMenus[players[i]] = menu;
				
			}
			
		}

		/// <summary>
		/// Each menu is freed and recycled before the dictionary is cleared and the pool is
		/// emptied.
		/// </summary>
		private void DeinitBuildingMenus() {
			
			for (int i = 0; i < this.builginBuildingMenus.Count; ++i) {
				
				var menu = this.builginBuildingMenus.GetValueAt(i);
				menu.Free();
				menu.Recycle();
				
			}
			
			this.builginBuildingMenus.Clear();
			
			this.buildingMenuSource.ClearPool();

		}

		public override void OnDeinit(Action callback) {
			
			base.OnDeinit(callback);
			
			// Removed before the battle check, because the Start key callback is registered on the
			// global input manager rather than on the battle.
			Input.RemoveCallback(InputPlayerIndex.Main, Input.InputKey.Start, this.OnOptionKey);

			// Runs whether or not a battle is still current.
			this.DeinitBuildingMenus();

			if (Battle.current == null) {
				return;
			}
			
			if (Battle.current.input != null) {
				
				Battle.current.input.onShowBuildingMenu.RemoveListener(this.OnSelectPoint);
				Battle.current.input.onToggleBuildingMenu.RemoveListener(this.OnTogglePoint);
				Battle.current.input.onHideBuildingMenu.RemoveListener(this.OnResetPoint);
				Battle.current.input.onTryToHideBuildingMenu.RemoveListener(this.TryToHideBuildingMenu);
				
			}
			
		}

		public override void OnShowBegin() {
			
			base.OnShowBegin();
			
			if (this.openMenuButton != null) {
				// The open-menu button is shown only on iPhone and Android.
				this.openMenuButton.ShowHide(WindowSystem.GetCurrentRuntimePlatform() == 
					RuntimePlatform.IPhonePlayer || WindowSystem.GetCurrentRuntimePlatform() == RuntimePlatform.Android);
			}
			
			// Called again in OnShowEnd, so the replay and gameplay containers match the battle
			// mode at both ends of the show animation.
			this.HideShowControls();

			this.ApplyInnerCameras(this.innerCamerasBack, false);
			this.ApplyInnerCameras(this.innerCamerasFront, true);
			
		}

		public override void OnCameraReset() {
			
			base.OnCameraReset();
			
			this.ApplyInnerCameras(this.innerCamerasBack, false);
			this.ApplyInnerCameras(this.innerCamerasFront, true);
			
		}

		public override void OnShowEnd() {
			
			base.OnShowEnd();
			
			this.HideShowControls();
			
			this.playersBar.UpdateMoraleValues();

		}
		
		/// <summary>
		/// Forwards to every active hero view as if its avatar had been clicked.
		/// </summary>
		public void OnEmotionsAction() {
		
			for (int i = 0; i < this.activeHeroViews.Count; i++) {
				var view = this.activeHeroViews[i];
				view.OnAvatarClick();
			}
			
		}

		private void OnOptionKey(Input.InputKey inputKey, Vector2 dir, bool pressed) {

			// Only key-down opens the menu; the release callback is ignored.
			if (pressed == true) {
			
				this.OnBackAction();

			}

		}

		/// <summary>
		/// In editor mode the given flags are replaced entirely, so the flags passed in have no
		/// effect there.
		/// </summary>
		public void ApplyBattleFlags(BattleFlags prefs) {
			
			const bool ALLOW_UPDATE_PERCENT_VIEW = true;
			
			if (Battle.current.HasMode(Battle.Mode.Editor) == true) {
				
				prefs = BattleFlags.NoSkills | BattleFlags.ShowAllClouds | BattleFlags.NoPercentChooser;
				
			}

			if (Battle.current.HasMode(Battle.Mode.Spectator) == true) {
				
				this.quitContainer.Show();
				
			}

			var showOnePlayerHead = false;
			// With ALLOW_UPDATE_PERCENT_VIEW fixed to true, this is true for non-spectators when
			// skills are allowed or ShowMySkills is set.
			var onePlayerProgress = (Battle.current.HasMode(Battle.Mode.Spectator) == false && (!prefs.ContainsMask(BattleFlags.NoSkills) || prefs.ContainsMask(BattleFlags.ShowMySkills) == ALLOW_UPDATE_PERCENT_VIEW));
			if (onePlayerProgress == true) {

				var botServer = Battle.current.matchingParameters.botClient;
				
				// Counts human local players, plus local bots when this client is the bot client;
				// exactly one such player switches on the single-player skills panel.
				var aliveLocalPlayers = Battle.current.players.localPlayers.Where(x => {

					const bool isBotServer = true;
					return x.isLocalNotBot == true || (x.isLocal == true && botServer == isBotServer);

				}).ToArray();
				
				if (aliveLocalPlayers.Length == 1) {
					
					showOnePlayerHead = true;
					
				}
				
			}
			
			this.heroSkills1Player.ShowHide(showOnePlayerHead);
			
			this.HideShowPercent();
			
			foreach (var activeHeroView in this.activeHeroViews) {
				
				activeHeroView.ApplyBattleFlags(prefs);
				
			}
			
			this.playersBar.ApplyBattleFlags(prefs);

		}
		
		/// <summary>
		/// Replay mode swaps the gameplay controls for replay controls. The counter is always
		/// hidden here; StartCount shows it.
		/// </summary>
		private void HideShowControls() {
			
			if (Battle.current == null) return;
			
			if (Battle.current.HasMode(Battle.Mode.Replay) == true) {
				
				this.gameplayContainer.Hide();
				this.replayContainer.Show();
				
			} else {
				
				this.gameplayContainer.Show();
				this.replayContainer.Hide();
				
			}
			
			this.counter.Hide();
			
		}
		
		/// <summary>
		/// The percent chooser is hidden whenever the battle has NoPercentChooser or is a replay;
		/// OnPlayerEndGame relies on this by adding that flag.
		/// </summary>
		private void HideShowPercent() {
			
			var prefs = Battle.current.GetFlags();
			this.percentContainer.ShowHide(!prefs.ContainsMask(BattleFlags.NoPercentChooser) &&
					                         !Battle.current.HasMode(Battle.Mode.Replay));
			
		}

		/// <summary>
		/// Coroutine yielding once per frame. It counts down to the battle start, zooms the
		/// gameplay and background roots in, and finally resumes the HUD.
		/// </summary>
		public System.Collections.Generic.IEnumerator<byte> StartCount() {
			
			var seconds = Battle.current.GetSecondsToStart();
			this.counter.SetMod(Battle.current.parameters.common.winMode);
			
			var localPlayers = Battle.current.players.localPlayers;
			for (int i = 0; i < localPlayers.Length; i++) {
				
				// Restores each local player's saved army percent into the chooser, animated
				// rather than immediate.
				this.percent.SetValue(localPlayers[i].localIndex,
									  Managers.BaseManager<UsersManager>.instance.settings.GetArmyPercent(localPlayers[i]),
									  immediately: false);
				
			}
			
			this.HideShowPercent();

			// Skipped when the start time has passed and the battle is already started; the HUD
			// then resumes at once.
			if (seconds > 0 || Battle.current != null && Battle.current.status != Battle.Status.Started) {
				
				var container = this.GetLayoutContainer(LayoutTag.Tag1).gameObject;
				container.SetActive(true);
				this.counter.Show();
				this.counter.SetCounterValue(seconds, seconds);
				
				var gameplayRoot = WindowSystem.FindOpened<MW2.UI.Gameplay.Gameplay.GameplayScreen>().GetLayoutRoot().GetChild(0);
				var backRoot = WindowSystem.FindOpened<MW2.UI.Gameplay.GameplayBackground.GameplayBackgroundScreen>().GetLayoutRoot().GetChild(0);
				gameplayRoot.localScale = Vector3.one * this.zoomFromScale;
				backRoot.localScale = Vector3.one * this.zoomFromScale;
				
				var showSeconds = 0f;
				var secs = 1f;
				// Keeps running until the battle is started and the fractional time to start
				// reaches zero, or until the battle goes away.
				while (Battle.current != null && (Battle.current.status != Battle.Status.Started || secs > 0f)) {
					
					container.SetActive(true);
					seconds = Battle.current.GetSecondsToStart();
					secs = Battle.current.GetSecondsToStartFloat();
					// The first positive remaining time is kept as the zoom's full duration.
					if (secs > 0f && showSeconds == 0f) {
						
						showSeconds = secs;
						
					}
					if (secs < 0f) secs = 0f;
					
					// With four localization keys, seconds 0 to 3 show a localized label and 5
					// shows the number 5.
					if (seconds >= 0 && seconds <= this.keyCountLocalization.Length - 1) {
					
						this.counter.SetCounterText(this.keyCountLocalization[seconds], seconds);
						
					} else if (seconds >= 0) {
					
						this.counter.SetCounterValue(seconds, seconds);
						
					}
					
					// Elapsed fraction showSeconds - secs over showSeconds goes through the ease.
					// With a linear ease, showSeconds 3 and secs 1.5 give 0.5, so the scale is
					// Lerp(1.2, 1, 0.5) = 1.1 at the default field values.
					var progress = showSeconds > 0f ? Mathf.Lerp(this.zoomFromScale, this.zoomToScale, ME.Ease.GetByType(this.zoomEase).interpolate(0f, 1f, showSeconds - secs, showSeconds)) : this.zoomFromScale;
					gameplayRoot.localScale = Vector3.one * progress;
					backRoot.localScale = Vector3.one * progress;
					
					yield return 0;
					
				}

				// Both roots are snapped back to scale 1 whatever zoomToScale is set to.
				gameplayRoot.localScale = Vector3.one;
				backRoot.localScale = Vector3.one;

			}
			
			this.Resume();
			this.counter.Hide();

		}

		public void OnOpenMenuButtonLongPress() {

			// Long press opens the menu only when the user enabled long-press mode; otherwise a
			// plain click does in OnOpenMenuButtonClick.
			if (Managers.BaseManager<UsersManager>.instance.settings.longPressOnSettingsButton == true) {

				this.OnBackAction();

			}

		}

		public void OnOpenMenuButtonClick() {
			
			if (Managers.BaseManager<UsersManager>.instance.settings.longPressOnSettingsButton == false) {
				
				this.OnBackAction();
				
			} else {

				// In long-press mode a tap only shows the hint. Pending hide tweens are removed
				// first, so a timer from an earlier tap cannot hide the new hint early.
				global::TweenerGlobal.instance.removeTweens(this.openMenuButtonHint);
				
				this.openMenuButtonHint.Show(AppearanceParameters.Default().ReplaceCallback(() => {
					
					global::TweenerGlobal.instance.removeTweens(this.openMenuButtonHint);
					// After the show animation completes, a tween tagged with the hint waits
					// openMenuButtonHintHideDelay seconds and then hides it.
					global::TweenerGlobal.instance.addTween(this.openMenuButtonHint, 
						this.openMenuButtonHintHideDelay, 
						0f, 
						0f).tag(this.openMenuButtonHint).onComplete(() => {
							
							this.openMenuButtonHint.Hide();
							
						});
					
				}));
				
			}
			
		}
		
		private PopupMenuScreen popupMenuScreen;
		public void OnBackAction() {

			if (Battle.current == null) return;

			// Prevents opening a second popup while one is already visible.
			if (this.popupMenuScreen != null && this.popupMenuScreen.IsVisible() == true) return;
			if (Battle.current.HasMode(Battle.Mode.Replay) == true) {
				
				this.popupMenuScreen = this.FlowPopupMenu(PopupMenuScreen.Variant.ReplayQuit, true);
				
			} else if (Battle.current.status == Battle.Status.Started) {
				
				// Cancel skill selection if have any selected
				if (Battle.current != null && Battle.current.HasMode(Battle.Mode.Replay) == false &&
					Battle.current.players != null && Battle.current.skills != null) {
					var pl = Battle.current.players.mouseOwner;
					// When the mouse owner has a skill selected, the back action only cancels it
					// and opens no menu.
					if (pl != null && Battle.current.skills.CancelAll(pl, wasCanceled: false) == true) return;
				}
				
				// Emulator battles use offline pause variants, with a separate campaign variant;
				// all others get the online pause menu. No menu opens before the battle has
				// started.
				if (Battle.current.matchingParameters.emulator == true) {
				
					if (CampaignManager.IsActive()) {

						this.popupMenuScreen = this.FlowPopupMenu(PopupMenuScreen.Variant.OfflineCampaignPause, true);
				
					} else {
				
						this.popupMenuScreen = this.FlowPopupMenu(PopupMenuScreen.Variant.OfflinePause, false);
				
					}

				} else {
				
					this.popupMenuScreen = this.FlowPopupMenu(PopupMenuScreen.Variant.OnlinePause, false);
				
				}
				
			}
			
		}

		public HUDControllerComponent GetController() {
			return this.controller;
		}

		public void OnLoadBegin(System.Action callback) {

			// Clears any building menu selection before loading; the callback is then invoked
			// synchronously.
			this.OnResetPoint(null, null);
			
			callback.Invoke();

		}

		public void SetFreezeState(bool state) {

			this.heroSkills1Player.SetFreezeState(state);

		}

		public void OnLoadEnd() {

			// Builds the players bar and hero views for every player, not only local ones.
			this.playersBar.Init(Battle.current.players.players);
			this.InitPlayers(Battle.current.players.players);

			const bool botServer = true;
			// Same selection as in ApplyBattleFlags: human local players, plus local bots on the
			// bot client.
			var myPlayers = Battle.current.players.localPlayers.Where(x => x.isLocalNotBot == true || (x.isLocal == true && Battle.current.matchingParameters.botClient == botServer)).ToArray();
			if (myPlayers.Length == 1) {
				
				var myPlayer = myPlayers[0];
				this.heroSkills1Player.Init(myPlayer, myPlayer.heroInfo, this.OnUseSkill);
				this.heroSkills1Player.InitDragCallbacks(this.OnSkillBeginDrag, 
			                                    this.OnSkillDrag, 
			                                    this.OnSkillCancelDrag,
			                                    this.OnSkillDragComplete);
				this.heroSkills1Player.RefreshItems(myPlayer);
			
			} else if (myPlayers.Length > 1) {
				
				// With several local players, each human player's skills go on that player's own
				// hero view instead of the shared single panel.
				for (int i = 0; i < this.activeHeroViews.Count; ++i) {
					
					var heroView = this.activeHeroViews[i];
					if (heroView.player.isLocalNotBot == true) {
						
						var heroSkillsView = heroView.GetSkillsView();
						
						heroSkillsView.Init(heroView.player, heroView.player.heroInfo, this.OnUseSkill);
						heroSkillsView.InitDragCallbacks(this.OnSkillBeginDrag, 
					                                          this.OnSkillDrag, 
					                                          this.OnSkillCancelDrag,
					                                          this.OnSkillDragComplete);
						heroSkillsView.RefreshItems(heroView.player);
						heroSkillsView.progress.Show();
						
					}
					
				}
				
			}
			
			// Editor mode skips the countdown and resumes immediately.
			if (Battle.current.HasMode(Battle.Mode.Editor) == false) {
				
				this.StartCoroutine(this.StartCount());
				
			} else {
				
				this.Resume();
				
			}

		}

		private void OnUseSkill(Player actor, int slotIndex, SkillData skillData, bool use) {

			// Skill use and every drag callback below are ignored for dead players.
			if (actor.dead == true) return;
			
			actor.UseSkill(skillData);
			
			// When the player last used a joystick, the battle root enables joystick positioning
			// for that player after the skill is used.
			if (JoystickInputModule.GetLastInputSource(actor.localIndex) == Database.Input.InputSource.Joystick) {
				
				Battle.current.GetRoot().EnableJoystickInputPosition(actor);
				
			}

		}
		
		private void OnSkillBeginDrag(Player actor, int slotIdx, SkillData skillData, Vector2 position) {
			
			if (actor.dead == true) return;

			actor.OnSkillBeginDrag(skillData, position);

		}

		public void OnUnload() {

			// Only empties the menu pool; the spawned menus and the dictionary are left as they
			// are.
			this.buildingMenuSource.ClearPool();

		}

		private void OnSkillDrag(Player actor, int slotIdx, SkillData skillData, Vector2 position) {

			if (actor.dead == true) return;
			
			actor.OnSkillDrag(skillData, position);

		}
		
		private void OnSkillCancelDrag(Player actor, int slotIdx, SkillData skillData) {
			
			if (actor.dead == true) return;
			
			actor.OnSkillCancelDrag(skillData);
			
		}
		
		private void OnSkillDragComplete(Player actor, int slotIdx, SkillData skillData, Vector2 position) {
			
			if (actor.dead == true) return;
			
			actor.OnSkillEndDrag(skillData, position);
			
		}

		public void AddLayer(RectTransform layer) {
		
			this.controller.AddLayer(layer);
			
		}

		/// <summary>
		/// Gameplay controls hide for the player who ended. The quit option, percent removal and
		/// NoPercentChooser flag apply only once no local player is alive.
		/// </summary>
		public void OnPlayerEndGame(Player player) {
			
			this.gameplayContainer.Hide();
			if (Battle.current.players.LocalPlayersAny(x => x.dead == false) == true) return;
			
			// Quit is offered only outside the campaign, in a started battle, with more than two
			// players in it.
			if (CampaignManager.IsActive() == false && Battle.current.status == Battle.Status.Started && Battle.current.players.players.Length > 2) {

				this.quitContainer.Show();
				
			}
			this.percent.Hide();
			Battle.current.AddFlags(BattleFlags.NoPercentChooser);
			
		}
		
		/// <summary>
		/// Hiding follows the same rules as OnPlayerEndGame but leaves the flags alone; showing
		/// restores the gameplay controls and hides quit.
		/// </summary>
		public void ChangeGameplayPanelView(bool show) {
			
			if (show == false) {
				
				this.gameplayContainer.Hide();
				if (Battle.current.players.LocalPlayersAny(x => x.dead == false) == true) return;
				if (CampaignManager.IsActive() == false && Battle.current.status == Battle.Status.Started && Battle.current.players.players.Length > 2) {

					this.quitContainer.Show();

				}
				this.HideShowPercent();
				
			} else {
			
				this.gameplayContainer.Show();
				this.quitContainer.Hide();
				this.HideShowPercent();
				
			}
			
		}
		
		/// <summary>
		/// Hides every corner first, then shows and fills one corner per player, so corners without
		/// a player stay hidden.
		/// </summary>
		public void InitPlayers(Player[] players) {
			
			for (int i = 0; i < this.heroLayouts.Length; ++i) {
				
				this.heroLayouts[i].Hide();
				
			}

			this.activeHeroViews = new List<HeroInfoComponent>();
			for (int i = 0; i < players.Length; ++i) {

				var player = players[i];
				var playerInfo = Battle.current.map.GetPlayerByColor(player.info.color);
				var index = 0;
				// Auto places a player by its position in the players array; an explicit corner
				// maps to a fixed heroLayouts index.
				if (playerInfo.uiCorner == UICorner.Auto) {
				
					index = i;
					
				} else {
					
					switch (playerInfo.uiCorner) {
						
						case UICorner.RightBottom:
							index = 0;
							break;
						case UICorner.LeftBottom:
							index = 1;
							break;
						case UICorner.LeftTop:
							index = 2;
							break;
						case UICorner.RightTop:
							index = 3;
							break;
						
					}
					
				}

				var heroView = this.heroLayouts[index].GetCurrentComponent<HeroInfoComponent>();
				heroView.SetInfo(player.heroInfo, player, index);
				heroView.ApplyBattleFlags(Battle.current.GetFlags());
				
				this.activeHeroViews.Add(heroView);

				this.heroLayouts[index].Show();
				
			}
			
		}
		
		public void SetPercent(Player actor, float value) {
			
			// Changes under 0.01 are ignored: with the current value at 0.50, 0.505 does nothing
			// while 0.52 is applied.
			if (UnityEngine.Mathf.Abs(value - this.percent.GetValueNormalized(actor.localIndex)) < 0.01f) return;
			this.percent.SetValue(actor.localIndex, value);
			
			var val = this.percent.GetValueNormalized(actor.localIndex);
			this.OnPercentChanged(actor.localIndex, val);
			
		}

		public void AddPercent(Player actor, float value) {

			var val = this.percent.GetValueNormalized(actor.localIndex);
			val += value;
			// Kept within 0 to 1, so 0.9 plus 0.2 is set as 1.0.
			val = UnityEngine.Mathf.Clamp01(val);
			
			this.SetPercent(actor, val);

		}

		public float GetPecent(Player actor) {
			
			return this.percent.GetValueNormalized(actor.localIndex);
			
		}

		/// <summary>
		/// Re-reads the chooser's own normalized value for the player index instead of using the
		/// value argument, writes it back, and sends it to battle input for that local player.
		/// </summary>
		public void OnPercentChanged(int playerIndex, float value) {
			
			if (Battle.current == null || Battle.current.input == null) return;
			var v = this.percent.GetValueNormalized(playerIndex);
			this.percent.SetValue(playerIndex, v);
			if (Battle.current != null) {
				var player = Battle.current.players.localPlayers[playerIndex];
				Battle.current.input.OnPercentChanged(player, v, false);
			}
			
		}

		public void OnUpgradeBegin(Player actor, PointInfo point) {

		}
		
		public void OnUpgradeEnd(Player actor, PointInfo point) {
			
		}
		
		/// <summary>
		/// Subscribed per point in OnSelectPoint; progress is pushed to every menu currently
		/// showing that point.
		/// </summary>
		public void OnUpgradeProgress(PointInfo point, float value) {
			
			for (int i = 0; i < this.builginBuildingMenus.Count; ++i) {
				
				var menu = this.builginBuildingMenus.GetValueAt(i);
				if (menu.selectedPoint != point) continue;
				
				menu.SetProgress(this, value, immediately: false);
				
			}

		}

		/// <summary>
		/// Rebuilds items for each menu on the changed point, first from the acting player's
		/// building list and then again for the menu's owner through UpdateItems.
		/// </summary>
		public void OnValueChanged(Player actor, PointInfo point) {
			
			for (int i = 0; i < this.builginBuildingMenus.Count; ++i) {
				
				var menu = this.builginBuildingMenus.GetValueAt(i);
				if (menu.selectedPoint != point) continue;
				
				var currentBuildingInfo = point.baseModule.buildingInfo;
				this.buildings = ME.ListPool<BuildingInfo>.Get();
				actor.GetBuildingsList(currentBuildingInfo, this.buildings);
				menu.UpdateItems(this, point, this.buildings);
				ME.ListPool<BuildingInfo>.Release(this.buildings);
				
				this.UpdateItems(menu.owner);
				
			}
			
		}

		public void OnSelectPoint(Player actor, Point point) {
			
			this.OnSelectPoint(actor, point, false);
			
		}

		public bool isMenuShown(Player actor) {
			
			var menu = this.GetBuildingMenu(actor);
			return menu != null && menu.IsVisible() == true;
			
		}

		public BuildingMenuComponent GetBuildingMenu(Player actor) {
			
			if (actor == null) return null;

			BuildingMenuComponent menu;
			this.builginBuildingMenus.TryGetValue(actor, out menu);

			return menu;
			
		}
		
		/// <summary>
		/// Pending building menu tweens are cancelled before anything else. The callback receives
		/// whether the menu was visible beforehand, even when it stays open.
		/// </summary>
		public void TryToHideBuildingMenu(Player actor, System.Action<bool> callback = null) {

			global::TweenerGlobal.instance.removeTweens(this.buildingMenuTag);
			var wasVisible = false;
			var submenu = this.GetBuildingMenu(actor);
			
			if (submenu != null) wasVisible = submenu.IsVisible();
			// A menu waiting for a specific upgrade type stays open; only a menu whose await type
			// is None can be hidden here.
			if (submenu != null && wasVisible == true && submenu.awaitUpgradeType == PointInfo.Type.None) {

				submenu.Hide();
				this.onBuildingMenuHidden.Invoke(submenu);
				
			}

			if (callback != null) {
				callback.Invoke(wasVisible);
			}

		}

		/// <summary>
		/// Opens the menu only if the actor's menu was not visible; a visible menu is just hidden,
		/// unless it is awaiting an upgrade.
		/// </summary>
		public void OnTogglePoint(Player actor, Point point) {
			
			this.TryToHideBuildingMenu(actor, (res) => {
			
				if (res == false) {

					this.OnSelectPoint(actor, point);

				}
				
			});
			
		}
		
		public void OnSelectPoint(Player actor, Point point, bool forced) {

			// Points without the ShowUpgradeMenu allow flag never open a menu.
			var pointInfo = point.info as PointInfo;
			if (pointInfo.HasAllowFlag(PointInfo.AllowType.ShowUpgradeMenu) == false) {
				
				return;

			}
			BuildingMenuComponent menu;
			this.builginBuildingMenus.TryGetValue(actor, out menu);
			// Any menu already on this point, the actor's own included, goes through
			// TryToHideBuildingMenu, so only a menu awaiting an upgrade can stay open on it.
			var menus = this.builginBuildingMenus.Where(x => x.Value.selectedPoint == pointInfo).ToList();
			for (int i = 0, count = menus.Count; i < count; ++i) {
				
				TryToHideBuildingMenu(menus[i].Key);
				
			}
			
			if (menu == null) return;
			// A menu still visible on this point after the hide above is awaiting an upgrade and
			// is left untouched.
			if (menu.selectedPoint == pointInfo && menu.IsVisible() == true) return;
			
			// Domination and king-of-the-hill points under their win modes, and points with a
			// cave, get no building menu.
			if (pointInfo.isDominationPoint == true && Battle.current.HasWinMode(ModType.Domination)) return;
			if (pointInfo.isKingOfTheHillPoint == true && Battle.current.HasWinMode(ModType.KingOfTheHill)) return;
			if (pointInfo.cave != null) return;
			
			// A non-null point makes OnResetPoint only unsubscribe from the previously selected
			// point without hiding the menu, so listeners never build up across selections.
			this.OnResetPoint(actor, point);
			
			pointInfo.baseModule.onUpgradingProgress.AddListener(this.OnUpgradeProgress);
			pointInfo.baseModule.onUpgradingBegin.AddListener(this.OnUpgradeBegin);
			pointInfo.baseModule.onUpgradingEnd.AddListener(this.OnUpgradeEnd);
			pointInfo.baseModule.onValueChanged.AddListener(this.OnValueChanged);

			{
				
				var currentBuildingInfo = pointInfo.baseModule.buildingInfo;
				this.buildings = ME.ListPool<BuildingInfo>.Get();
				actor.GetBuildingsList(currentBuildingInfo, this.buildings);
				{
					// Only the point's owner sees the menu; selecting someone else's point hides
					// the actor's menu.
					if (point.info.GetOwner() == actor) {

						this.ShowBuildingMenu(actor, pointInfo, this.buildings);

					} else {
						
						this.TryToHideBuildingMenu(actor);
						
					}
				}
				
				ME.ListPool<BuildingInfo>.Release(this.buildings);

				this.UpdateItems(actor);
				
			}

		}

		/// <summary>
		/// Points carrying a PointsCastBuilding modificator also get no menu. The shown event fires
		/// before the menu is positioned and shown.
		/// </summary>
		private void ShowBuildingMenu(Player owner, PointInfo pointInfo, List<BuildingInfo> currentBuildings) {
			
			if (pointInfo.HasAllowFlag(PointInfo.AllowType.ShowUpgradeMenu) == false) {
				
				return;

			}
			
			if (pointInfo.HasAnyModificator<MW2.Database.EnergySkills.Modificators.PointsCastBuilding.Modificator>()) {
				
				return;
				
			}
			
			var menu = this.GetBuildingMenu(owner);
			this.onBuildingMenuShown.Invoke(menu);
			
			// The menu goes to the point view's world position but keeps the z of the menu
			// container.
			var vc = pointInfo.viewController.transform.position;
			vc.z = this.buildingMenuRect.position.z;
			menu.transform.position = vc;
			menu.ShowBuildings(owner, this, pointInfo, currentBuildings);

			menu.Show();

			this.builginBuildingMenus[owner] = menu;

		}

		public PointInfo GetSelectedPoint(Player actor) {
			
			var menu = this.GetBuildingMenu(actor);
			if (menu == null) return null;
			return menu.selectedPoint;

		}

		/// <summary>
		/// Unsubscribes from the currently selected point's module events. A null point also hides
		/// the menu, while a non-null point leaves hiding to the caller.
		/// </summary>
		public void OnResetPoint(Player actor, Point point) {

			var selectedPoint = this.GetSelectedPoint(actor);
			if (selectedPoint == null) return;
			
			selectedPoint.baseModule.onUpgradingProgress.RemoveListener(this.OnUpgradeProgress);
			selectedPoint.baseModule.onUpgradingBegin.RemoveListener(this.OnUpgradeBegin);
			selectedPoint.baseModule.onUpgradingEnd.RemoveListener(this.OnUpgradeEnd);
			selectedPoint.baseModule.onValueChanged.RemoveListener(this.OnValueChanged);

			if (point == null) {

				this.TryToHideBuildingMenu(actor);
				
			}

		}
		
		/// <summary>
		/// Rebuilds the actor's menu items from the selected point's current building, using a
		/// pooled list that is released afterwards.
		/// </summary>
		private void UpdateItems(Player actor) {
			
			var menu = this.GetBuildingMenu(actor);
			if (menu == null || menu.selectedPoint == null) return;

			var currentBuildingInfo = menu.selectedPoint.baseModule.buildingInfo;
			this.buildings = ME.ListPool<BuildingInfo>.Get();
			this.buildings.Clear();
			actor.GetBuildingsList(currentBuildingInfo, this.buildings);
			menu.UpdateItems(this, menu.selectedPoint, this.buildings);
			ME.ListPool<BuildingInfo>.Release(this.buildings);

		}
		
		public void SetTimeToEndGame(int time) {
			
			// Does nothing when the layout has no end-game timer component.
			if (this.timeToEndGame == null) return;
			
			this.timeToEndGame.ShowHide(show: true);
			this.timeToEndGame.SetValue(time);
			
		}

		#region IHUDScreen

		/// <summary>
		/// Every player index gets the single shared skills panel.
		/// </summary>
		public HeroSkillsComponent GetHeroSkillsComponent(int playerIndex) {
			return this.heroSkills1Player;
		}

		/// <summary>
		/// While the await type is not None, TryToHideBuildingMenu leaves this menu open.
		/// </summary>
		public void DontCloseUpgradeMenuUntilUpgrade(Player actor, PointInfo.Type type) {
			
			var menu = this.GetBuildingMenu(actor);
			menu.SetAwaitUpgradeType(type);

		}

		#endregion

	}

}
