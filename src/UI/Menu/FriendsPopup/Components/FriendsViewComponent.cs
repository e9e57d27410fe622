/*
 * Builds the friends list as a flat sequence of items and binds each item to a pooled
 * FriendsCellComponent. In this sequence, section headers come before each non-empty group of
 * profiles. Refresh loads friends and, when showRequests is set, friend-request notifications,
 * then passes them through SetData. SetData and SetDataCustom rebuild the item list and call
 * UpdateData, which binds the cells. While the view is shown, it registers with FriendsManager for
 * state changes of every bound user id and routes each change to the matching cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Managers;
using MW2.Managers.Notifications;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Menu.Components;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Menu.FriendsPopup.Components
{
    public class FriendsViewComponent : ListComponent
    {
        /// <summary>
        /// One entry of the list. It is either a header holding only keyCaption, or a user entry
        /// holding a profile and optionally the friend request it came from.
        /// </summary>
        [Serializable]
        public class Item
        {
            public IProfile info;
            public INotificationFriendRequest request;
            public bool header;
            public LocalizationKey keyCaption;
        }

        public ButtonComponent customInviteButton;
        
        public LocalizationKey headerRequests;
        public LocalizationKey headerCommon;
        public LocalizationKey headerOther;
        /// <summary>
        /// Preferred height given to header cells. User cells keep the height their layout element
        /// already has.
        /// </summary>
        public float headerHeight = 90f;

        private List<Item> items = new List<Item>();
        public bool showRequests;

        /// <summary>
        /// Passed to every cell through SetAsInvite. A non-null list therefore puts all cells in
        /// invite mode.
        /// </summary>
        private List<long> ignoreList;

        /// <summary>
        /// Bit flags that may be combined. AddButton | RemoveButton (value 3) lets a row show
        /// either button, depending on whether the user is already a friend.
        /// </summary>
        public enum Flags : byte
        {
            None = 0 << 0,
            AddButton = 1 << 0,
            RemoveButton = 1 << 1,
        }

        public Flags flags;

        /// <summary>
        /// Showing and hiding are paired with subscribing and unsubscribing, so state callbacks
        /// only arrive while the view is shown.
        /// </summary>
        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.Subscribe();
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            this.Unsubscribe();
        }

        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);
        }

        public void SetFlags(Flags flags)
        {
            this.flags = flags;
        }

        /// <summary>
        /// Unsubscribes first so that repeated calls, such as one from OnShowBegin and one from
        /// UpdateData, do not register the same user twice. Rows with no profile (id -1) are
        /// skipped.
        /// </summary>
        public void Subscribe()
        {
            this.Unsubscribe();

            this.ForEach<FriendsCellComponent>((item, index) => {

                var userId = item.GetUserId();
                if (userId > 0L)
                {
                    FriendsManager.RegisterStateChanged(userId, this.OnStateChanged);
                }

            });
        }

        public void Unsubscribe()
        {
            this.ForEach<FriendsCellComponent>((item, index) => {

                var userId = item.GetUserId();
                if (userId > 0L)
                {
                    FriendsManager.UnregisterStateChanged(userId, this.OnStateChanged);
                }

            });
        }

        /// <summary>
        /// Every cell with the given id gets the update. This includes a user who appears twice,
        /// for example in both the request and the friends sections.
        /// </summary>
        private void OnStateChanged(long userId, UserState state)
        {
            this.ForEach<FriendsCellComponent>((item, index) => {

                if (item.GetUserId() == userId)
                {
                    item.OnStateChanged(state);
                }

            });
        }
        
        public void SetIgnoreList(List<long> ignoreList)
        {
            this.ignoreList = ignoreList;
        }

        public void SetError()
        {
            // Hides the whole view rather than showing an error inside it.
            this.Hide();
        }

        public void SetSocialInviteButtonState(bool state, System.Action onClick)
        {
            if (this.customInviteButton != null)
            {
                this.customInviteButton.ShowHide(state);
                this.customInviteButton.SetCallback(onClick);
            }
        }

        /// <summary>
        /// When the data came from SetData or SetDataCustom and any section exists, index 0 holds a
        /// header item.
        /// </summary>
        public FriendsCellComponent GetFirst()
        {
            return this.GetItem<FriendsCellComponent>(0);
        }

        /// <summary>
        /// Lists only profiles where neither side has the friend flag, under a single headerOther
        /// caption. If none match, the list ends up empty.
        /// </summary>
        public void SetDataCustom(IProfile[] items, System.Action<IProfile, string> onChoose, Action<IProfile> onAddClick, Action<IProfile> onRemoveClick, System.Action<FriendsCellComponent> onItemUpdate)
        {
            this.items.Clear();

            Item header = null;

            var others = items.Where(x => x.isFriendToMe == false && x.isMeToFriend == false).ToArray();
            if (others != null &&
                others.Length > 0)
            {
                header = new Item();
                header.header = true;
                header.keyCaption = this.headerOther;
                this.items.Add(header);
                for (int i = 0; i < others.Length; ++i)
                {
                    var item = new Item();
                    item.info = others[i];
                    this.items.Add(item);
                }
            }

            this.UpdateData(onChoose, onAddClick, onRemoveClick, onItemUpdate);
        }

        /// <summary>
        /// Rebuilds the sections in this order: incoming request notifications, profiles with only
        /// isMeToFriend set, Common friends, then friends not in Common. A header is added only for
        /// a non-empty section. The first two sections both use the headerRequests caption, so that
        /// caption can appear twice.
        /// </summary>
        public void SetData(IProfile[] items, System.Action<IProfile, string> onChoose, Action<IProfile> onAddClick, Action<IProfile> onRemoveClick, System.Action<FriendsCellComponent> onItemUpdate, INotificationFriendRequest[] requests = null)
        {
            this.items.Clear();

            Item header = null;

            if (requests != null)
            {
                if (requests.Length > 0)
                {
                    header = new Item();
                    header.header = true;
                    header.keyCaption = this.headerRequests;
                    this.items.Add(header);
                    for (int i = 0; i < requests.Length; ++i)
                    {
                        var item = new Item();
                        item.request = requests[i];
                        // Each request is turned into a minimal profile (sender id, name, Common
                        // list type). That way its cell takes the profile path, and its id can be
                        // subscribed and added as a friend.
                        item.info = UserProfile.Create(new[] { new FriendListTO.FriendItem { userId = requests[i].GetSenderId(), name = requests[i].GetSenderName(), listType = (byte)FriendsListType.Common } })[0];
                        this.items.Add(item);
                    }
                }
            }

            var requestsToMe = items.Where(x => x.isMeToFriend == true && x.isFriendToMe == false).ToArray();
            if (requestsToMe != null &&
                requestsToMe.Length > 0)
            {
                header = new Item();
                header.header = true;
                header.keyCaption = this.headerRequests;
                this.items.Add(header);
                for (int i = 0; i < requestsToMe.Length; ++i)
                {
                    var item = new Item();
                    item.info = requestsToMe[i];
                    this.items.Add(item);
                }
            }

            // OrderByDescending on a bool puts non-offline users first, and the sort is stable.
            // For example, A offline, B online, C busy becomes B, C, A.
            var common = items.Where(x => x.IsInList(FriendsListType.Common) == true && x.isFriend == true).OrderByDescending(x => x.state != UserState.Offline).ToArray();
            if (common != null &&
                common.Length > 0)
            {
                header = new Item();
                header.header = true;
                header.keyCaption = this.headerCommon;
                this.items.Add(header);
                for (int i = 0; i < common.Length; ++i)
                {
                    var item = new Item();
                    item.info = common[i];
                    this.items.Add(item);
                }
            }

            var others = items.Where(x => x.IsNotInList(FriendsListType.Common) == true && x.isFriend == true).OrderByDescending(x => x.state != UserState.Offline).ToArray();
            if (others != null &&
                others.Length > 0)
            {
                header = new Item();
                header.header = true;
                header.keyCaption = this.headerOther;
                this.items.Add(header);
                for (int i = 0; i < others.Length; ++i)
                {
                    var item = new Item();
                    item.info = others[i];
                    this.items.Add(item);
                }
            }

            this.UpdateData(onChoose, onAddClick, onRemoveClick, onItemUpdate);
        }

        /// <summary>
        /// Binds one cell per item. The click callbacks capture the index and read
        /// this.items[index] when clicked, so they see whatever list is current at that moment.
        /// Subscribe runs after binding because it reads user ids from the bound cells.
        /// </summary>
        public void UpdateData(System.Action<IProfile, string> onChoose, Action<IProfile> onAddClick, Action<IProfile> onRemoveClick, System.Action<FriendsCellComponent> onItemUpdate)
        {
            this.SetItems<FriendsCellComponent>(this.items.Count, (element, index) =>
            {
                if (element == null) return;

                // Only header cells get headerHeight. User cells keep their preferredHeight from
                // the prefab or from earlier use.
                element.layoutElement.preferredHeight = this.items[index].header == true ? this.headerHeight : element.layoutElement.preferredHeight;

                element.ResetTransform(TransformEntity.All);
                // Must run before SetInfo, because SetInfo ends in SetEnabledState, and that
                // depends on the invite mode and ignore list set here.
                element.SetAsInvite(this.ignoreList);
                element.SetInfo(index, this.items[index], onItemUpdate, () => {

                    onChoose(this.items[index].info, null);

                }, () => {

                    onAddClick(this.items[index].info);

                }, () =>
                {

                    UnityEngine.Debug.Log("Remove: " + this.items[index].info.serverUserId);
                    onRemoveClick(this.items[index].info);

                }, this.flags);

                if (this.items[index].header == false)
                {
                    element.SetEnabledState(this.ignoreList == null || this.ignoreList.Contains(this.items[index].info.serverUserId) == false);
                }
                element.Show(false);

            });

            this.Subscribe();
        }

        /// <summary>
        /// Shows the loading state until both fetches finish. A failure in either one ends loading
        /// and leaves the current list unchanged. The last argument to GetFriends tells it whether
        /// an ignore list is set.
        /// </summary>
        public void Refresh(System.Action<IProfile, string> onChoose, Action<IProfile> onAddClick, Action<IProfile> onRemoveClick)
        {
            this.BeginLoad();
            FriendsManager.GetFriends(friends =>
            {
                if (this.showRequests == true)
                {
                    NotificationsManager.GetList<INotificationFriendRequest>(requests =>
                    {
                        this.RefreshComplete(onChoose, onAddClick, onRemoveClick, friends, requests.ToArray());
                        this.EndLoad();
                    }, null, () =>
                    {
                        this.EndLoad();
                    });
                } else
                {
                    this.SetLoadProgress(50);
                    this.RefreshComplete(onChoose, onAddClick, onRemoveClick, friends, null);
                    this.EndLoad();
                }

            }, resp =>
            {
                this.EndLoad();
            }, this.ignoreList != null);
        }

        /// <summary>
        /// Rebinds with no per-row update callback, so the cells' UpdateInfo notifies nobody.
        /// </summary>
        private void RefreshComplete(System.Action<IProfile, string> onChoose, Action<IProfile> onAddClick, Action<IProfile> onRemoveClick, IProfile[] friends, INotificationFriendRequest[] requests)
        {
            this.SetData(friends, onChoose, onAddClick, onRemoveClick, null, requests);
        }
    }
}
