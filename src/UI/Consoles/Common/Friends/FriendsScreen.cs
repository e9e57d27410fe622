/*
 * Shows the local user's friends list next to a friend search, and wires both components to shared
 * choose, add and remove handlers. A caller may pass a click handler and a list of ids to ignore.
 * Both are cleared on an empty pass and when hiding ends, so each opening starts only from its own
 * parameters. On show, UpdateInfo refreshes both views and then the console keys. A successful add
 * or remove in one view refreshes the other view and then rebuilds the console keys. Choosing a
 * user either forwards to the passed handler or, when none was given, opens ProfileScreen for that
 * user's server id.
 */
namespace MW2.UI.Consoles.Common.Friends
{
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using MW2.UI.Consoles.Profile.Profile;
	using MW2.UI.Menu.FriendsPopup.Components;
	using MW2.Menu.ProfilePopup.Components;
	using UnityEngine.UI.Windows.Modules;
	using MW2.Managers.Replays;
	using Managers;
	using System.Collections.Generic;
	using Managers.SocialPlatforms;
	using MW2.ServerApi;
	
	public class FriendsScreen : Common.Friends.FriendsScreenBase
	{
		private SearchFriendsComponent searchFriends;
		private FriendsViewComponent friendsView;
		
		/// <summary>
		/// Set by OnParametersPass. When it is null, DoUserClick falls back to opening the profile
		/// screen.
		/// </summary>
		private System.Action<IProfile, string> onUserClick;
		/// <summary>
		/// Handed to both the friends view and the search view through SetIgnoreList each time
		/// either one refreshes.
		/// </summary>
		private List<long> ignoreIds;

		public void OnParametersPass(System.Action<IProfile, string> onUserClick)
		{
			this.onUserClick = onUserClick;
			// The one-argument overload also resets the ids, so a list passed on an earlier
			// opening is not carried over.
			this.ignoreIds = null;
		}

		public void OnParametersPass(System.Action<IProfile, string> onUserClick, System.Collections.Generic.List<long> ignoreIds)
		{
			this.onUserClick = onUserClick;
			this.ignoreIds = ignoreIds;
		}

		public override void OnEmptyPass()
		{
			base.OnEmptyPass();
			
			this.ignoreIds = null;
			this.onUserClick = null;
		}

		public override void OnHideEnd()
		{
			base.OnHideEnd();
			
			this.ignoreIds = null;
			this.onUserClick = null;
		}
		
		public override void OnInit()
		{
			base.OnInit();
			
			// Both components must be found here. UpdateInfo, GetNavigationDefault and both update
			// methods dereference these fields without null checks.
			this.GetLayoutComponent<SearchFriendsComponent>(out this.searchFriends, LayoutTag.NONE);
			this.GetLayoutComponent<FriendsViewComponent>(out this.friendsView, LayoutTag.NONE);
		}
		
		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			this.UpdateInfo();
			
			this.UpdateConsoleKeys();
		}

		/// <summary>
		/// Rebuilds the console key bar from scratch. It runs after every view refresh, search and
		/// successful add or remove, so the selector follows the current layout.
		/// </summary>
		public void UpdateConsoleKeys()
		{
			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);
				consoleKeys.AddAction();
				consoleKeys.AddBackButton();
				// The selector is added inside the registered input callback, so the search
				// component's navigation is read when that callback runs rather than now.
				consoleKeys.RegisterInput(() => {
					consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
				});
				
				consoleKeys.RegisterNoInput(() => {
				});
				
				consoleKeys.ChangeInput();
			}

			var noConsoleKeys = this.GetModule<NoConsoleKeys>();
			if (noConsoleKeys != null)
			{
				noConsoleKeys.SetBackCallback(null);
			}
		}

		public IWindowNavigation GetNavigationDefault()
		{
			return this.searchFriends.GetDefaultNavigation();
		}
		
		public void UpdateInfo()
		{
			var socialManager = SocialUtils.GetActive();
			var localProfile = socialManager.GetLocalProfile();
			
			this.SetInfo(localProfile);
		}
		
		private void SetInfo(IProfile profile)
		{
			this.UpdateFriendsView();
			this.UpdateSearchView();
		}

		public void UpdateFriendsView()
		{
			this.friendsView.SetFlags(FriendsViewComponent.Flags.AddButton | FriendsViewComponent.Flags.RemoveButton);
			this.friendsView.SetIgnoreList(this.ignoreIds);
			
			// On success, add and remove here refresh the search view, so a change made in the
			// friends list also shows in the search results.
			this.friendsView.Refresh(
				onChoose: (userProfile, customUserId) => {
					this.DoUserClick(userProfile, customUserId);
				},
				onAddClick: (userProfile) => {
					this.DoAdd(userProfile, () => this.UpdateSearchView());
				},
				onRemoveClick: (userProfile) => {
					this.DoRemove(userProfile, () => this.UpdateSearchView());
				});
			
			this.UpdateConsoleKeys();
		}

		public void UpdateSearchView()
		{
			this.searchFriends.SetCallbacks(
				onChoose: (userProfile, customUserId) => {
					this.DoUserClick(userProfile, customUserId);
				},
				onAdd: (userProfile) => {
					// This mirrors UpdateFriendsView: a change made from search results refreshes
					// the friends list instead.
					this.DoAdd(userProfile, () => this.UpdateFriendsView());
				},
				onRemove: (userProfile) => {
					this.DoRemove(userProfile, () => this.UpdateFriendsView());
				},
				onSearch: value => {
					this.OnSearch(value);
				});
			this.searchFriends.SetIgnoreList(this.ignoreIds);
			this.searchFriends.Refresh();
			
			this.UpdateConsoleKeys();
		}
		
		private void OnSearch(string value)
		{
			this.UpdateConsoleKeys();
		}

		/// <summary>
		/// Sends the user's server id to FriendsManager. On success it runs the caller's refresh
		/// callback and then rebuilds the console keys; on failure nothing runs, so both views stay
		/// as they were.
		/// </summary>
		private void DoAdd(IProfile userProfile, System.Action callback)
		{
			FriendsManager.Add(
				userProfile.serverUserId, 
				onSuccess: () => {
					callback.Invoke();
					this.UpdateConsoleKeys();
				},
				onFailed: (res) => {
				});
		}
		
		/// <summary>
		/// Same flow as DoAdd, but through FriendsManager.Remove.
		/// </summary>
		private void DoRemove(IProfile userProfile, System.Action callback)
		{
			FriendsManager.Remove(
				userProfile.serverUserId, 
				onSuccess: () => {
					callback.Invoke();
					this.UpdateConsoleKeys();
				},
				onFailed: (res) => {
				});
		}

		private void DoUserClick(IProfile userProfile, string customUserId)
		{
			if (this.onUserClick != null)
			{
				this.onUserClick.Invoke(userProfile, customUserId);
			}
			else
			{
				WindowSystem.Show<ProfileScreen>(x => x.OnParametersPass(userProfile.serverUserId));
			}
		}
	}
}
