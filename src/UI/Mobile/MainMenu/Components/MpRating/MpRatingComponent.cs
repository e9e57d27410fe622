/*
 * Drives the rated multiplayer tab of the main menu: it shows the active local profile's hero,
 * league and chests, and swaps between a hero info view and a hero chooser. Match parameters are
 * built on each show in OnShowBegin and reused by the battle paths. The matcher byte is set per
 * button press, and the hero fields are refreshed when the hero changes. Profile callbacks are
 * added on show and removed on hide to keep the views current. A battle press passes through
 * offline, test-variant, first-time warning, full-chest, charge and level checks before the
 * waiting screen opens.
 */
namespace MW2.UI.Mobile.MainMenu.Components.MpRating
{
	using MW2.Database;
	using MW2.Gameplay;
	using static MW2.Gameplay.Battle;
	using MW2.Gameplay.Modules.Mods;
	using MW2.Gameplay.Scene;
	using MW2.Managers;
	using static MW2.Managers.Multiplayer.MultiplayerManager.Matching;
	using MW2.Managers.SocialPlatforms;
	using MW2.UI.BattlePreparing.Waiting;
	using MW2.UI.Mobile;
	using MW2.UI.Mobile.Craft.Craft.Components;
	using MW2.UI.Mobile.Hint;
	using MW2.UI.Mobile.Multiplayer.HeroChooser.Components;
	using MW2.UI.Mobile.Multiplayer.Match2x2Popup;
	using MW2.UI.Mobile.Multiplayer.RechargeVariants;
	using MW2.UI.Mobile.RequestPopup;
	using MW2.UI.Menu;
	using MW2.User;
	using System;
	using System.Runtime.CompilerServices;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	using UnityEngine.UI.Windows.Plugins.GameData;
	using UnityEngine.UI.Windows.Plugins.Localization;
	using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;
	public class MpRatingComponent : CarouselItemComponentBase
	{
		/// <summary>
		/// Static, so the full-chest warning is offered at most once across all instances until the
		/// process restarts; it is set before the popup opens, so declining it still counts.
		/// </summary>
		public static bool sessionNoSlotsWarningShown;

		public HeroInfoComponent heroInfo;

		public LeagueInfoComponent leagueInfo;

		public ChestsComponent chests;

		public WindowComponent containerInfo;

		public WindowComponent containerChooser;

		public WindowComponent containerCharges;

		public HeroesChooserComponent heroesChooser;

		public LinkerComponent goBattleUnrankedButtonLinker;

		private ButtonComponent goBattleUnrankedButton;

		public LinkerComponent goBattleButtonLinker;

		public ButtonComponent goBattleButton;

		public CraftComponent craftComponent;

		public WindowComponent noHeroContainer;

		/// <summary>
		/// Built by PrepareMatching in OnShowBegin; the battle paths and DoHeroChanged read it, so
		/// they rely on the component having been shown first.
		/// </summary>
		private Parameters matchParameters;

		public override void OnInit()
		{
			base.OnInit();
			// Both battle buttons are resolved through their linkers here, the unranked one to the
			// 2x2 flow and the main one to the rating flow.
			this.goBattleUnrankedButtonLinker.Get<ButtonComponent>(out this.goBattleUnrankedButton);
			this.goBattleUnrankedButton.SetCallback(new Action(this.DoBattle2x2));
			this.goBattleButtonLinker.Get<ButtonComponent>(out this.goBattleButton);
			this.goBattleButton.SetCallback(new Action(this.DoBattle));
			this.leagueInfo.SetCallback(new Action(this.DoShowLeague));
			this.heroesChooser.SetCallbacks(new Action(this.DoCloseHeroesChooser), new Action<HeroesManager.HeroItem>(this.DoHeroChanged));
			this.heroInfo.SetCallback(new Action(this.DoChangeHero));
			// Chest visibility is left to OnShowBegin, which shows or hides the chests by offline
			// mode.
			this.chests.showOnStart = false;
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			// Paired with UnregisterEvents in OnHideBegin, so each show adds one set of callbacks
			// and each hide removes it.
			this.RegisterEvents();
			this.containerInfo.Show();
			this.heroInfo.Show();
			this.containerChooser.Hide();
			// Rebuilt on every show so the hero, skins, maps and unlocked modes match the profile
			// at that moment.
			this.matchParameters = PrepareMatching();
			ILocalProfile activeLocalProfile = SocialUtils.GetActive().GetLocalProfile(0);
			this.SetInfo(activeLocalProfile);
			if (OfflineManager.IsOfflineMode())
			{
				this.chests.Hide();
			}
			else
			{
				this.chests.Show();
			}
		}

		public override void OnHideBegin()
		{
			base.OnHideBegin();
			this.UnregisterEvents();
		}

		public void RegisterEvents()
		{
			ILocalProfile activeLocalProfile = SocialUtils.GetActive().GetLocalProfile(0);
			// All four hero-related events refresh the same view; the league event and the two
			// chest events have their own handlers.
			activeLocalProfile.AddCallback(CallbackEventType.HeroChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.AddCallback(CallbackEventType.HeroLevelChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.AddCallback(CallbackEventType.HeroChargeChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.AddCallback(CallbackEventType.HeroCardsChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.AddCallback(CallbackEventType.LeagueChanged, new Action<IProfile>(this.UpdateLeagueView));
			activeLocalProfile.AddCallback(CallbackEventType.ChestsChanged, new Action<IProfile>(this.UpdateChestsView));
			activeLocalProfile.AddCallback(CallbackEventType.ChestsTimeChanged, new Action<IProfile>(this.UpdateChestsView));
		}

		public void UnregisterEvents()
		{
			ILocalProfile activeLocalProfile = SocialUtils.GetActive().GetLocalProfile(0);
			// Fresh delegates are passed for removal; they equal the added ones by delegate
			// equality, since each wraps the same method on the same instance.
			activeLocalProfile.RemoveCallback(CallbackEventType.HeroChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.RemoveCallback(CallbackEventType.HeroLevelChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.RemoveCallback(CallbackEventType.HeroChargeChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.RemoveCallback(CallbackEventType.HeroCardsChanged, new Action<IProfile>(this.UpdateHeroView));
			activeLocalProfile.RemoveCallback(CallbackEventType.LeagueChanged, new Action<IProfile>(this.UpdateLeagueView));
			activeLocalProfile.RemoveCallback(CallbackEventType.ChestsChanged, new Action<IProfile>(this.UpdateChestsView));
			activeLocalProfile.RemoveCallback(CallbackEventType.ChestsTimeChanged, new Action<IProfile>(this.UpdateChestsView));
		}

		public static Parameters PrepareMatching()
		{
			// Starts from the rating-match defaults; the hero id and skin indices come from local
			// profile 0, and the hero infos come from all local profiles.
			Parameters matchParameters = new Parameters().FillForRatingMatch();
			matchParameters.heroClientId = SocialUtils.GetActive().GetLocalProfile(0).heroClientId;
			matchParameters.heroSkinIndex = SocialUtils.GetActive().GetLocalProfile(0).GetSkinIndex(matchParameters.heroClientId);
			matchParameters.heroSkinBuildingIndex = SocialUtils.GetActive().GetLocalProfile(0).GetSkinBuildingIndex(matchParameters.heroClientId);
			matchParameters.FillHeroInfos(SocialUtils.GetActive().GetLocalProfiles());
			matchParameters.maps = MapsManager.GetMapsForMatching();
			matchParameters.playersCount = 0;
			// Each locked mode is removed from the allowed win modes, so the player only matches
			// into the unlocked ones among these three.
			if (AwardsManager.IsModLocked(ModType.Conquest))
			{
				matchParameters.RemoveWinMode(ModType.Conquest);
			}
			if (AwardsManager.IsModLocked(ModType.Domination))
			{
				matchParameters.RemoveWinMode(ModType.Domination);
			}
			if (AwardsManager.IsModLocked(ModType.KingOfTheHill))
			{
				matchParameters.RemoveWinMode(ModType.KingOfTheHill);
			}
			return matchParameters;
		}

		public void SetInfo(IProfile profile)
		{
			this.UpdateHeroView(profile);
			this.UpdateLeagueView(profile);
			this.UpdateChestsView(profile);
			this.UpdateHeroes(profile);
		}

		public void UpdateHeroes(IProfile profile)
		{
			this.heroesChooser.SetInfo(profile, profile.heroClientId);
			int heroesOpenedCount = profile.GetHeroesOpenedCount();
			// The no-hero placeholder shows only when the profile has zero opened heroes.
			this.noHeroContainer.ShowHide(heroesOpenedCount == 0);
		}

		public void UpdateHeroView(IProfile profile)
		{
			ProfileHero heroItem = profile.GetHeroItem();
			this.heroInfo.SetInfo(heroItem, heroItem.IsUpgradeAvailable());
			// The charges panel is hidden for a hero with unlimited charges.
			this.containerCharges.ShowHide(!heroItem.charges.IsUnlimited());
			this.craftComponent.SetInfo(profile, heroItem);
		}

		public void UpdateLeagueView(IProfile profile)
		{
			this.leagueInfo.SetInfo(profile);
		}

		public void UpdateChestsView(IProfile profile)
		{
			// Offline, the chests are hidden by OnShowBegin and are not refreshed here.
			if (!OfflineManager.IsOfflineMode())
			{
				this.chests.SetInfo(profile);
			}
		}

		/// <summary>
		/// Returns the first of the first-start maps not yet completed on any difficulty, checking
		/// at most three in order, or 0 once all three are done. For example, with map one done and
		/// map two not, it returns the second entry. It reads indices 0 to 2, so the map list needs
		/// at least three entries.
		/// </summary>
		private int GetLocalCampaignMapIdATest()
		{
			int[] fistMaps = FirstStartManager.GetFirstMaps();
			CampaignMapInfo campaignMapInfo = CampaignManager.GetCampaignMapInfoById(FirstStartManager.GetGroupId());
			int mapId = fistMaps[0];
			bool completed = CampaignManager.IsCompleted(campaignMapInfo, MapsManager.instance.GetMap(mapId), AIComplexity.Any);
			if (completed)
			{
				mapId = fistMaps[1];
				completed = CampaignManager.IsCompleted(campaignMapInfo, MapsManager.instance.GetMap(mapId), AIComplexity.Any);
				if (completed)
				{
					mapId = fistMaps[2];
					completed = CampaignManager.IsCompleted(campaignMapInfo, MapsManager.instance.GetMap(mapId), AIComplexity.Any);
				}
			}
			if (completed)
			{
				// 0 is the nothing-left result that DoBattle_INTERNAL tests for.
				mapId = 0;
			}
			return mapId;
		}

		public void DoBattle2x2()
		{
			this.DoBattle_INTERNAL(BattleType.Unranked2x2);
		}

		public void DoBattle()
		{
			this.DoBattle_INTERNAL(BattleType.Rating);
		}

		/// <summary>
		/// Opens the waiting screen with the shared match parameters; this is the final step of
		/// both the rating and the 2x2 paths.
		/// </summary>
		private void RunBattle_INTERNAL()
		{
			WindowSystem.Show<WaitingScreen>(delegate(WaitingScreen x)
			{
				x.OnParametersPass(this.matchParameters);
			}, new object[0]);
		}

		private void DoBattle_INTERNAL(BattleType battleType)
		{
			if (OfflineManager.IsOfflineMode())
			{
				// Offline, both battle buttons only show the no-internet notice.
				OfflineManager.instance.ShowNoInternet(1f);
				return;
			}
			// Set on each press, so the same parameter object serves both buttons with the right
			// matcher.
			this.matchParameters.matcher = (byte)battleType;
			// For test variant A, a pending first-start map is played as a campaign map with easy
			// AI instead of a multiplayer battle, and no further checks run.
			if (SocialUtils.GetActive().GetLocalProfile(0).testVariant == TestVariant.A)
			{
				int num = this.GetLocalCampaignMapIdATest();
				if (num != 0)
				{
					CampaignMapInfo campaignMapInfo = CampaignManager.GetCampaignMapInfoById(FirstStartManager.GetGroupId());
					MapsManager.instance.LoadMap(num, delegate(MapBaseInfo mapInfo)
					{
						CampaignManager.StartMap(campaignMapInfo, mapInfo, AIComplexity.Easy, AIComplexity.Easy, FirstStartManager.GetHeroId(), FirstStartManager.GetHeroLevel(), null, true);
					}, null, AIComplexity.Any, Mode.Default);
					return;
				}
			}
			// The checks are chained as closures: goBattleCheckChests calls goBattle, which calls
			// goBattleInner, so each must be declared before the closure that captures it.
			Action goBattle = delegate()
			{
				Action goBattleInner = delegate()
				{
					// 2x2 needs profile level 3 or higher: level 2 shows the lock hint, while
					// level 3 opens the 2x2 popup as host, which then starts the battle through
					// RunBattle_INTERNAL.
					if (battleType == BattleType.Unranked2x2)
					{
						int level = SocialUtils.GetActive().GetLocalProfile(0).level;
						if (level < 3)
						{
							WindowSystem.Show<HintScreen>(delegate(HintScreen x)
							{
								x.OnParametersPass(new LocalizationKey
								{
									key = "MenuHints|Lock2vs2"
								});
							}, new object[0]);
						}
						else
						{
							WindowSystem.Show<Match2x2PopupScreen>(delegate(Match2x2PopupScreen x)
							{
								x.OnParametersPass(MultiplayerCustomTab.ClientType.Host, this.matchParameters, new Action(this.RunBattle_INTERNAL));
							}, new object[0]);
						}
					}
					else
					{
						this.RunBattle_INTERNAL();
					}
				};
				// When the selected hero has fewer charges than the game-data threshold, the
				// recharge screen offers either changing hero or continuing through goBattleInner;
				// otherwise the battle proceeds directly.
				if (SocialUtils.GetActive().GetLocalProfile(0).GetHeroItem().charges.count < GameDataSystem.Get("Multiplayer|NotEnoughEnergy|EnergyCount"))
				{
					WindowSystem.Show<RechargeVariantsScreen>(delegate(RechargeVariantsScreen w)
					{
						w.OnParametersPass(delegate
						{
							this.DoChangeHero();
						}, goBattleInner);
					}, new object[0]);
				}
				else
				{
					goBattleInner();
				}
			};
			Action goBattleCheckChests = delegate()
			{
				// Asked only when no chest slot is empty and the warning has not yet been shown
				// this session; with a free slot, or after the first warning, the flow goes
				// straight to goBattle.
				if (!MpRatingComponent.sessionNoSlotsWarningShown && !SocialUtils.GetActive().GetLocalProfile(0).chests.HasEmptySlots())
				{
					MpRatingComponent.sessionNoSlotsWarningShown = true;
					WindowSystem.Show<RequestPopupScreen>(delegate(RequestPopupScreen x)
					{
						x.OnParametersPass(RequestPopupScreen.Buttons.Button1 | RequestPopupScreen.Buttons.Button2, new LocalizationKey
						{
							key = "MobileUI|PvPNoEmpty|Header"
						}, new LocalizationKey
						{
							key = "MobileUI|PvPNoEmpty|Text"
						}, new LocalizationKey
						{
							key = "MobileUI|PvPNoEmpty|ButtonOpen"
						}, new LocalizationKey
						{
							key = "MobileUI|PvPNoEmpty|ButtonOk"
						}, delegate(RequestPopupScreen.Buttons result)
						{
							// Button1 opens a chest slot instead of battling: the first slot that
							// is ready or started, else slot 0. For example, slots idle, started,
							// ready pick the started one. Button2 continues to battle.
							if (result == RequestPopupScreen.Buttons.Button1)
							{
								IProfileChests chests = SocialUtils.GetActive().GetLocalProfile(0).chests;
								ProfileChests.SlotChest[] slotChests = chests.GetSlotChests();
								ProfileChests.SlotChest slotChest = null;
								for (int i = 0; i < slotChests.Length; i++)
								{
									ProfileChests.SlotChest slotChest2 = slotChests[i];
									if (slotChest2.ready || slotChest2.started)
									{
										slotChest = slotChest2;
										break;
									}
								}
								if (slotChest == null)
								{
									slotChest = slotChests[0];
								}
								this.chests.DoSlotOpen(slotChest.slotId);
							}
							else if (result == RequestPopupScreen.Buttons.Button2)
							{
								goBattle();
							}
						});
					}, new object[0]);
					return;
				}
				goBattle();
			};
			// This PlayerPrefs flag is set to 1 before any popup, so the first-battle warning is
			// considered at most once per stored prefs, whatever the player answers.
			int warningShown = PlayerPrefs.GetInt("Temp.FirstMultiplayerWithoutTutorial", 0);
			if (warningShown == 0)
			{
				PlayerPrefs.SetInt("Temp.FirstMultiplayerWithoutTutorial", 1);
				CampaignMapInfo firstGroupInfo = CampaignManager.GetCampaignMapInfoById(FirstStartManager.GetGroupId());
				bool firstMapCompleted = CampaignManager.IsCompleted(firstGroupInfo, MapsManager.instance.GetMap(FirstStartManager.GetFirstMapId()), AIComplexity.Any);
				// Only a player who has not completed the first campaign map is warned; Button2
				// continues to the chest check, and Button1 ends the attempt.
				if (!firstMapCompleted)
				{
					WindowSystem.Show<RequestPopupScreen>(delegate(RequestPopupScreen x)
					{
						x.OnParametersPass(RequestPopupScreen.Buttons.Button1 | RequestPopupScreen.Buttons.Button2, new LocalizationKey
						{
							key = "MobileUI|PvPWarning|Header"
						}, new LocalizationKey
						{
							key = "MobileUI|PvPWarning|Text"
						}, new LocalizationKey
						{
							key = "MobileUI|PvPWarning|ButtonNo"
						}, new LocalizationKey
						{
							key = "MobileUI|PvPWarning|ButtonOk"
						}, delegate(RequestPopupScreen.Buttons result)
						{
							if (result == RequestPopupScreen.Buttons.Button2)
							{
								goBattleCheckChests();
							}
						});
					}, new object[0]);
				}
				else
				{
					goBattleCheckChests();
				}
			}
			else
			{
				goBattleCheckChests();
			}
		}

		public void DoChangeHero()
		{
			// The chooser needs a connection; offline it shows the no-internet notice and keeps
			// the info view.
			if (OfflineManager.IsOfflineMode())
			{
				OfflineManager.instance.ShowNoInternet(1f);
				return;
			}
			this.containerInfo.Hide();
			this.heroInfo.Hide();
			this.containerChooser.Show();
			// Refreshes the list so the chooser reflects the current hero and the opened count.
			this.UpdateHeroes(SocialUtils.GetActive().GetLocalProfile(0));
		}

		public void DoCloseHeroesChooser()
		{
			this.containerInfo.Show();
			this.heroInfo.Show();
			this.containerChooser.Hide();
		}

		public void DoHeroChanged(HeroesManager.HeroItem heroItem)
		{
			LocalProfile localProfileForEdit = SocialUtils.GetActive().GetLocalProfileForEdit(0);
			// Picking the hero that is already selected does nothing and leaves the chooser open;
			// otherwise the chooser closes, and the match parameters take the new hero before the
			// profile is switched.
			if (localProfileForEdit.heroClientId != heroItem.info.clientId)
			{
				this.DoCloseHeroesChooser();
				this.matchParameters.FillHeroFromProfile(localProfileForEdit, heroItem.info.clientId);
				localProfileForEdit.SetHeroClientId(heroItem.info.clientId);
			}
		}

		public void DoShowLeague()
		{
			// Opens the leagues flow on the parent main menu screen for this player's server id
			// and current league index.
			this.GetWindow<MainMenuScreen>().FlowLeagues(SocialUtils.GetActive().GetLocalProfile(0).serverUserId, SocialUtils.GetActive().GetLocalProfile(0).leagueIndex);
		}
	}
}
