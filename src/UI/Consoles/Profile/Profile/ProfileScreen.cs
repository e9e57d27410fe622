/*
 * Shows a user's profile on console, either from an IProfile handed in directly or by loading it
 * from the server by user id. The OnParametersPass overloads set the source, and OnShowBegin sets
 * up the console keys and then calls DoLoad. DoLoad shows a loader while a load runs, or a repeat
 * button if it fails, and then fills ProfileComponent and wires its action callbacks. Most actions
 * open another window and pass it the current profile.
 */
using System;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Consoles.Common.Friends;
using MW2.UI.Consoles.Profile.Avatars;
using MW2.UI.Consoles.Profile.Leagues;
using MW2.UI.Consoles.Profile.Replays;
using MW2.UI.Consoles.Profile.Statistic;
using MW2.UI.Consoles.Profile.Things;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.MainMenu.Components.Profile;
using MW2.UI.Social.Username;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.Profile.Profile
{
	public class ProfileScreen : ProfileScreenBase, IConsoleSelector
	{
		private UnityEngine.UI.Windows.Components.ProgressComponent loader;

		private ProfileComponent profileComponent;
		
		private RepeatButtonComponent repeatButton;

		/// <summary>
		/// Only one of profile and userId is meaningful at a time. Each OnParametersPass overload
		/// sets one and clears the other, and DoLoad loads by userId only while profile is null.
		/// </summary>
		private IProfile profile;
		private long userId;
		
		public ProfileScreen()
		{
		}

		public void OnParametersPass(UserInfoSocialBaseTO serverInfo)
		{
			userId = serverInfo.userId;
			profile = null;
		}
		
		public void OnParametersPass(long userId)
		{
			this.userId = userId;
			profile = null;
		}
		
		public void OnParametersPass(IProfile profile)
		{
			// -1 stands for no id, because the profile was passed in directly.
			userId = -1;
			this.profile = profile;
		}

		public override void OnInit()
		{
			base.OnInit();

			GetLayoutComponent(out profileComponent);
			
			GetLayoutComponent(out loader);
			GetLayoutComponent(out repeatButton);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			ConsoleKeys consoleKeys = GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear();
				consoleKeys.AddAction();
				consoleKeys.AddBackButton();

				// Picks where the selector goes when input runs: the repeat button while it is
				// visible (after a failed load), otherwise the profile component's default
				// navigation.
				consoleKeys.RegisterInput(() =>
				{
					if (repeatButton.IsVisible())
					{
						consoleKeys.AddSelector(repeatButton, ConsoleKeys.Axis.Vertical);
						consoleKeys.ShowSelector(repeatButton, false);
					}
					else
					{
						consoleKeys.AddSelector(GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
						consoleKeys.ShowSelector(GetNavigationDefault(), false);
					}
				});
				consoleKeys.RegisterNoInput(() =>
				{

				});

				consoleKeys.HideSelector();
			}

			NoConsoleKeys noConsoleKeys = GetModule<NoConsoleKeys>();
			if (noConsoleKeys != null)
			{
				noConsoleKeys.SetBackCallback(null);
			}
			
			DoLoad();
		}

		public IWindowNavigation GetNavigationDefault()
		{
			return profileComponent.GetNavigationDefault();
		}

		public void DoLoad()
		{
			// An id equal to the local user's serverUserId takes the local profile, so viewing
			// yourself needs no server request.
			if (userId == SocialUtils.GetActive().GetLocalProfile().serverUserId)
			{
				profile = SocialUtils.GetActive().GetLocalProfile();
			}
			
			// Hides everything before showing the one state that applies, so repeated calls from
			// the repeat button start from a clean layout.
			loader.Hide();
			repeatButton.Hide();
			profileComponent.GetLayoutRoot().Hide(AppearanceParameters.Default().ReplaceImmediately());
			
			if (profile == null)
			{
				loader.Show();
				
				// The lambda parameter shadows the field, which is why the success handler assigns
				// it through this.profile.
				UsersManager.LoadUserInfo(userId, profile =>
				{
					// Skips all UI work if this compares equal to null by the time the response
					// arrives.
					if (this == null)
					{
						return;
					}
					
					loader.Hide();
					this.profile = profile;
					// Profiles loaded by id always pass false here. The local user is caught
					// earlier by the id check.
					profileComponent.SetInfo(this.profile, false);
					profileComponent.GetLayoutRoot().Show();
					
					ConsoleKeys consoleKeys = GetModule<ConsoleKeys>();
					if (consoleKeys != null)
					{
						consoleKeys.ChangeInput();
					}
				}, (res) =>
				{
					if (this == null)
					{
						return;
					}
					
					loader.Hide();
					repeatButton.Show();
					// Retry calls DoLoad again, which hides this button and shows the loader.
					repeatButton.SetCallback(DoLoad);
					
					ConsoleKeys consoleKeys = GetModule<ConsoleKeys>();
					if (consoleKeys != null)
					{
						consoleKeys.ChangeInput();
					}
				});
			}
			else
			{
				// The flag is true only when the profile's serverUserId matches the local user's.
				profileComponent.SetInfo(this.profile, this.profile.serverUserId == SocialUtils.GetActive().GetLocalProfile().serverUserId);
				profileComponent.GetLayoutRoot().Show();
				
				ConsoleKeys consoleKeys = GetModule<ConsoleKeys>();
				if (consoleKeys != null)
				{
					consoleKeys.ChangeInput();
				}
			}
			
			// Callbacks are set every time DoLoad runs, whatever the load outcome. The first two
			// slots are left null.
			profileComponent.SetCallbacks(
				null,
				null,
				DoFriendAdd,
				DoShowFriends,
				DoShowMatchesHistory,
				DoChangeName,
				DoChangeAvatar,
				DoShowStatistic,
				DoShowLeague,
				DoShowAllThings);
		}

		public void DoFriendAdd(Action onSuccess, Action onFailed)
		{
			if (OfflineManager.IsOfflineMode() == true)
			{
				OfflineManager.instance.ShowNoInternet();

				onFailed?.Invoke();
				return;
			}
			
			FriendsManager.Add(profile.serverUserId, () =>
			{
				onSuccess.Invoke();
			}, err =>
			{
				onFailed.Invoke();
			});
		}

		public void DoShowFriends()
		{
			WindowSystem.Show<FriendsScreen>();
		}

		public void DoShowMatchesHistory()
		{
			WindowSystem.Show<ReplaysScreen>(x =>
			{
				x.OnParametersPass(profile);
			});
		}
		
		/// <summary>
		/// The callback gets the new name, an action that closes the username window on success,
		/// and an action that shows a localized error in it.
		/// </summary>
		public void DoChangeName(Action<string, Action, Action<UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey>> callback)
		{
			if (OfflineManager.IsOfflineMode() == true)
			{
				OfflineManager.instance.ShowNoInternet();
				
				return;
			}

			// Declared before Show so the nested lambdas can reach the window that Show returns.
			UsernameScreen usernameWindow = null;
			usernameWindow = WindowSystem.Show<UsernameScreen>(x =>
			{
				x.OnParametersPass(newName =>
				{
					callback.Invoke(newName, () =>
					{
						usernameWindow.Hide();
					}, error =>
					{
						usernameWindow.ShowError(error);
					});
				});
			});
		}

		public void DoChangeAvatar()
		{
			WindowSystem.Show<AvatarsScreen>();
		}
		
		public void DoShowStatistic()
		{
			WindowSystem.Show<StatisticScreen>(x =>
			{
				x.OnParametersPass(profile);
			});
		}
		
		public void DoShowLeague()
		{
			WindowSystem.Show<LeaguesScreen>(x =>
			{
				x.OnParametersPass(profile.serverUserId, profile.leagueIndex);
			});
		}

		public void DoShowAllThings()
		{
			WindowSystem.Show<ThingsScreen>(x =>
			{
				x.OnParametersPass(profile);
			});
		}
	}
}
