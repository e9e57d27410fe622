/*
 * Friends screen that shows a friends list and a search panel, both given the same optional ignore
 * list and click handler. The parameters passed before showing set the handler and the ignore
 * list, and OnEmptyPass and OnHideEnd clear both so they do not carry over to a later show. Each
 * show refreshes both views. Adding or removing a friend in one view refreshes the other view. A
 * click on a user goes to the passed handler, or opens the profile popup when no handler was
 * given.
 */
using System;
using System.Collections.Generic;
using MW2.Database;
using MW2.Managers;
using MW2.UI.Menu.FriendsPopup.Components;
using MW2.ServerApi;
using MW2.UI.Mobile.Components;
using MW2.Managers.SocialPlatforms;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using ButtonComponent = UnityEngine.UI.Windows.Components.ButtonComponent;
using Object = UnityEngine.Object;
using WindowSystem = UnityEngine.UI.Windows.WindowSystem;

namespace MW2.UI.Mobile.Common.Friends
{
	using MW2.Menu.ProfilePopup.Components;
    using MW2.User;

    public class FriendsScreen : FriendsScreenBase
	{
		private SearchFriendsComponent searchFriends;
		private FriendsViewComponent friendsView;

        /// <summary>
        /// Null means a click opens the default profile popup.
        /// </summary>
        private Action<IProfile, string> onUserClick;
        /// <summary>
        /// Null when no ignore list was passed; handed unchanged to both views.
        /// </summary>
        private List<long> ignoreIds;

		private ButtonComponent backButton;

		public void OnParametersPass(Action<IProfile, string> onUserClick)
		{
			this.onUserClick = onUserClick;
			// Reset so that an ignore list from an earlier call is not reused.
			this.ignoreIds = null;
		}

		public void OnParametersPass(Action<IProfile, string> onUserClick, List<long> ignoreIds)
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
			
			this.GetLayoutComponent(out backButton);
			backButton.SetCallback(events.backButtonBehaviour.Call);
			
			this.GetLayoutComponent(out searchFriends);
			this.GetLayoutComponent(out friendsView);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            this.UpdateInfo();
        }

        public void UpdateInfo()
		{
			this.SetInfo(SocialUtils.GetActive().GetLocalProfile(0));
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
			
			// Add and remove here refresh the search view afterwards, and the matching callbacks
			// in UpdateSearchView refresh this view, which keeps the two panels in step.
			this.friendsView.Refresh(this.DoUserClick, (p) => this.DoAdd(p, this.UpdateSearchView), (p) => this.DoRemove(p, this.UpdateSearchView));
		}

		public void UpdateSearchView()
		{
			this.searchFriends.SetCallbacks(this.DoUserClick, (p) => this.DoAdd(p, this.UpdateFriendsView), (p) => this.DoRemove(p, this.UpdateFriendsView), null);
			this.searchFriends.SetIgnoreList(this.ignoreIds);
			this.searchFriends.Refresh();
        }

        private void DoAdd(IProfile userProfile, Action callback)
		{
			// The first delegate runs the refresh callback. The second, which receives a result,
			// does nothing, so in that case no view is refreshed.
			FriendsManager.Add(userProfile.serverUserId, () =>
			{
				callback();
			}, (res) =>
			{
    
            });
        }

        private void DoRemove(IProfile userProfile, Action callback)
		{
			FriendsManager.Remove(userProfile.serverUserId, () =>
			{
				callback();
			}, (res) =>
			{
			
            });
        }

        private void DoUserClick(IProfile userProfile, string customUserId)
		{
			if (this.onUserClick != null)
			{
				this.onUserClick(userProfile, customUserId);
			}
			else
			{
				// Without a handler, the profile popup opens for the clicked user's server id, and
				// customUserId is not used.
				WindowSystem.Show<Profile.ProfilePopup.ProfilePopupScreen>(x => x.OnParametersPass(userProfile.serverUserId));
			}
		}
	}
}
