/*
 * Hero selection screen for multiplayer, with a 2x2 unranked mode and a rating mode. On show it
 * hooks the first local profile's avatar and hero events and sets up console or non-console key
 * handling. UpdateAll then fills the user info, hero list, background, skills and hero90
 * countdown, and in rating mode the league info as well. Picking a hero updates the profile, and
 * the battle action in DoBattle prepares matching parameters and opens the waiting screen, with a
 * 2x2 popup first in unranked mode. Event hooks are removed again on hide.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

using MW2.Database;
using MW2.UI.Components;
using MW2.UI.Menu;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Multiplayer.Match2x2Popup;
using MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.Components;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using MW2.Managers;
using MW2.UI.Mobile.Craft.Craft.Components;
using MW2.UI.BattlePreparing.Waiting;
using MW2.Managers.Multiplayer;
using UnityEngine.UI.Windows.Modules;
using MW2.Managers.Input;
using MW2.Gameplay.Modules.Input;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection
{
	public class MultiplayerHeroSelectionScreen : MultiplayerHeroSelectionScreenBase, IConsoleSelector
	{
		public enum Mode : byte
		{
			Unranked2x2,
			Rating,
		}
		
		public Color selectorColor;
		
		private UserInfoComponent userInfo;
		private CraftComponent skills;
		private HeroesListComponent heroesList;
		private ImageComponent background;
		private LeagueInfoComponent leagueInfo;
		private BeatHeroesComponent beatHero90;

		private Mode mode;

		/// <summary>
		/// The mode is saved to PlayerPrefs so that an opening without parameters can restore it.
		/// </summary>
		public void OnParametersPass(Mode mode)
		{
			this.mode = mode;
			PlayerPrefs.SetInt("Temp.MultiplayerHeroSelectionScreen.LastMode", (int)this.mode);
		}

		public override void OnEmptyPass()
		{
			base.OnEmptyPass();

			// GetInt returns 0 when nothing was saved, which maps to Unranked2x2.
			this.mode = (Mode)PlayerPrefs.GetInt("Temp.MultiplayerHeroSelectionScreen.LastMode");
		}

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out this.userInfo);
			this.GetLayoutComponent(out this.skills);
			this.GetLayoutComponent(out this.heroesList);
			this.GetLayoutComponent(out this.background);
			this.GetLayoutComponent(out this.leagueInfo);
			this.GetLayoutComponent(out this.beatHero90);

			// League info starts hidden and is shown only through UpdateAll.
			this.leagueInfo.showOnStart = false;
		}

		public override void OnBackButtonAction()
		{
			base.OnBackButtonAction();

			this.FlowHideMainConsole();
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			this.RegisterEvents();

			SocialUtils.GetActive().GetLocalProfileForEdit(0).SetState(UserState.Online);

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if(consoleKeys != null)
			{
				consoleKeys.Clear(true);
				consoleKeys.AddBackButton();
				consoleKeys.AddAction((NavigationSide side) => {
					this.DoBattle();
				});

				// The filter returns false for D-pad down, left and right and for no button, and
				// true for any other button.
				consoleKeys.SetEventsFilter((ConsoleKeys.DefaultEvent @event, NavigationSide side) => {
					var button = JoystickInputModule.GetLastJoystickButton();
					if(button == JoystickButton.DPadDown || button == JoystickButton.DPadLeft || button == JoystickButton.DPadRight || button == JoystickButton.None)
					{
						return false;
					}
					return true;
				});

				// With controller input the screen is refreshed and a selector is placed on the
				// profile's current hero; without it only the refresh runs.
				consoleKeys.RegisterInput(() => {
					this.UpdateAll();
					consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Both);
				});

				consoleKeys.RegisterNoInput(() => {
					this.UpdateAll();
				});

				consoleKeys.ChangeInput();
			}else{
				this.UpdateAll();
			}

			var noConsoleKeys = this.GetModule<NoConsoleKeys>();
			if (noConsoleKeys != null)
			{
				noConsoleKeys.SetActionCallback(this.DoBattle);
				noConsoleKeys.SetBackCallback(null);
			}
		}

		public override void OnHideBegin()
		{
			base.OnHideBegin();

			this.UnregisterEvents();
		}

		/// <summary>
		/// Uses the same client id filter as HeroesListComponent.SetInfo without a predicate, which
		/// is what UpdateHeroes passes, so the index lines up with the list items. The index stays
		/// -1 when the profile's hero is not listed.
		/// </summary>
		public IWindowNavigation GetNavigationDefault()
		{
			var heroes = HeroesManager.GetItems(x => x.info.clientId > 0);
			var profile = SocialUtils.GetActive().GetLocalProfile(0);

			var index = -1;
			for (int i = 0; i < heroes.Length; ++i)
			{
				if (heroes[i].info.clientId == profile.heroClientId)
				{
					index = i;
					break;
				}
			}

			return this.heroesList.GetItem<IWindowNavigation>(index);
		}

		public void RegisterEvents()
		{
			var localProfile = SocialUtils.GetActive().GetLocalProfile(0);
			localProfile.AddCallback(CallbackEventType.AvatarChanged, this.UpdateAvatar);
			localProfile.AddCallback(CallbackEventType.AvatarBorderChanged, this.UpdateAvatar);
			localProfile.AddCallback(CallbackEventType.HeroChanged, this.UpdateHero);
		}

		public void UnregisterEvents()
		{
			var localProfile = SocialUtils.GetActive().GetLocalProfile(0);
			localProfile.RemoveCallback(CallbackEventType.AvatarChanged, this.UpdateAvatar);
			localProfile.RemoveCallback(CallbackEventType.AvatarBorderChanged, this.UpdateAvatar);
			localProfile.RemoveCallback(CallbackEventType.HeroChanged, this.UpdateHero);
		}

		public void UpdateAll()
		{
			this.UpdateAll(SocialUtils.GetActive().GetLocalProfile(0));
		}

		/// <summary>
		/// League info is filled and shown only in Rating mode and is hidden in any other mode.
		/// </summary>
		public void UpdateAll(IProfile profile)
		{
			this.UpdateAvatar(profile);
			this.UpdateHero(profile);

			if (this.mode == Mode.Rating)
			{
				this.leagueInfo.SetCallback(this.DoLeague);
				this.leagueInfo.SetInfo(profile);
			}
			this.leagueInfo.ShowHide(this.mode == Mode.Rating);
		}

		public void UpdateAvatar(IProfile profile)
		{
			this.userInfo.SetInfo(profile);
		}

		/// <summary>
		/// The battle action is hidden only when the hero is not bought, has client id 90 and
		/// CanPlay is false; every other case shows it. For that hero the hero90 countdown is
		/// refreshed through SetInfo, and otherwise it is hidden.
		/// </summary>
		public void UpdateHero(IProfile profile)
		{
			this.UpdateHeroes(profile);
			this.UpdateBackground(profile);
			this.skills.SetInfo(profile, profile.GetHeroItem());

			var noConsoleKeys = this.GetModule<NoConsoleKeys>();
			var consoleKeys = this.GetModule<ConsoleKeys>();
			var heroProfile = profile.GetHeroItem();
			if (heroProfile.bought == false)
			{
				if(heroProfile.info.clientId == 90)
				{
					this.beatHero90.SetInfo(profile);
					if(heroProfile.CanPlay() == false)
					{
						if(consoleKeys != null)
						{
							consoleKeys.Hide(Manager.InputKey.A);
						}
						if(noConsoleKeys != null)
						{
							noConsoleKeys.HideAction();
						}
					}else{
						if(consoleKeys != null)
						{
							consoleKeys.Show(Manager.InputKey.A);
						}
						if(noConsoleKeys != null)
						{
							noConsoleKeys.ShowAction();
						}
					}
				}else{
					this.beatHero90.Hide();
					if(consoleKeys != null)
					{
						consoleKeys.Show(Manager.InputKey.A);
					}
					if(noConsoleKeys != null)
					{
						noConsoleKeys.ShowAction();
					}
				}
			}else{
				this.beatHero90.Hide();
				if(consoleKeys != null)
				{
					consoleKeys.Show(Manager.InputKey.A);
				}
				if(noConsoleKeys != null)
				{
					noConsoleKeys.ShowAction();
				}
			}
		}

		public void UpdateBackground(IProfile profile)
		{
			this.background.SetImage(profile.GetHeroInfo().movieTextureResource, null, () => this.background.Play(), null);
		}

		/// <summary>
		/// The list gets a single selection for this profile with a no-op onClick, since the list
		/// saves the hero itself. ResetCallback keeps a single DoBattle handler across repeated
		/// updates.
		/// </summary>
		public void UpdateHeroes(IProfile profile)
		{
			this.heroesList.SetInfo(new HeroesListComponent.UserSelection()
			{
				color = selectorColor,
				userId = profile.serverUserId,
				heroClientId = profile.heroClientId,
			}, (selection) => {

			});
			this.heroesList.ResetCallback();
			this.heroesList.SetCallback(() => {
				// Item clicks and the A button reach this handler. Only joystick input starts a
				// battle, so other input just picks the hero.
				var lastInput = JoystickInputModule.instance.lastInputInfo;
				if (JoystickInputModule.GetLastInputSource(lastInput.playerIndex) != MW2.Database.Input.InputSource.Joystick)
				{
					return;
				}

				this.DoBattle();
			});
		}

		public void DoLeague()
		{
			this.FlowLeagues(SocialUtils.GetActive().GetLocalProfile(0).serverUserId, SocialUtils.GetActive().GetLocalProfile(0).leagueIndex);
		}

		public void DoBattle()
		{
			// Offline mode shows the no-internet notice and stops before any matching setup.
			if (OfflineManager.IsOfflineMode() == true)
			{
				OfflineManager.instance.ShowNoInternet(1f);
				return;
			}
			// parameters is shared with RunBattle_INTERNAL, so it must be filled before that
			// method runs, whether it is called directly or through the popup.
			parameters = MpRatingComponent.PrepareMatching();

			if (this.mode == Mode.Rating)
			{
				this.parameters.matcher = MultiplayerManager.Matching.Type.Rating;
				this.RunBattle_INTERNAL();
			}
			else if (this.mode == Mode.Unranked2x2)
			{
				this.parameters.matcher = MultiplayerManager.Matching.Type.WorldClassic2x2;
				// In 2x2 mode the popup is opened as host and is given RunBattle_INTERNAL, rather
				// than the waiting screen opening at once.
				WindowSystem.Show<Match2x2PopupScreen>((x) => {
					x.OnParametersPass(MultiplayerCustomTab.ClientType.Host, this.parameters, this.RunBattle_INTERNAL);
				});
			}
		}

		private void RunBattle_INTERNAL()
		{
			WindowSystem.Show<WaitingScreen>((x) => {
				x.OnParametersPass(this.parameters);
			});
		}

		/// <summary>
		/// Matching setup filled by DoBattle and read by RunBattle_INTERNAL.
		/// </summary>
		MultiplayerManager.Matching.Parameters parameters;
	}
}
