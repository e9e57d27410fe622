/*
 * Keeps the friend list and the online state of users. Initialize registers with ChatManager for
 * state lists, and each received item overwrites the stored state in userStates and fires the
 * callbacks registered for that user in userStateEvents. GetFriends fetches the server list,
 * reconciles friendsCache by reusing Profile objects for known ids and dropping those no longer
 * listed, optionally puts bots built from BotFriendInfo records in front, and publishes the result
 * to the active social platform. Add and Remove call the server and then refresh the cache and the
 * platform list. The static methods all work through the singleton instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MW2.ServerApi;
using MW2.Database.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Managers;
using UnityEngine.SocialPlatforms;
using MW2.UI.Consoles.Common.Friends;
using UnityEngine.UI.Windows;
using MW2.ServerApi.Chat;
using FriendsScreenMobile = MW2.UI.Mobile.Common.Friends.FriendsScreen;
using FriendsScreenConsole = MW2.UI.Consoles.Common.Friends.FriendsScreen;

namespace MW2.Managers {
    
    using MW2.Database;

    public class FriendsManager : BaseManager<FriendsManager> {

        /// <summary>
        /// Profiles of server friends only, bots excluded, reused across fetches and matched by
        /// serverUserId.
        /// </summary>
        private List<IProfile> friendsCache = new List<IProfile>();
        /// <summary>
        /// Built lazily by GetBots and kept for later calls.
        /// </summary>
        private List<IBotProfile> bots;
        /// <summary>
        /// Last known state per server user id; ids missing here read as Offline through GetState.
        /// </summary>
        public Dictionary<long, UserState> userStates = new Dictionary<long, UserState>();
        /// <summary>
        /// Per-user callbacks fired by RaiseStateChanged.
        /// </summary>
        public Dictionary<long, Item> userStateEvents = new Dictionary<long, Item>();

        public FriendsManager() : base() { }

        public override IEnumerator Initialize(Action callback) {

            BaseManager<ChatManager>.instance.RegisterOnStateList(this.OnStateListPerItem);

            return base.Initialize(callback);

        }

        private void OnStateListPerItem(ChatOnStateList msg) {
            foreach (var item in msg.list) {
                this.OnStatePerItem(item);
            }
        }

        /// <summary>
        /// Stores the new state, overwriting any earlier one, then notifies that user's listeners.
        /// </summary>
        private void OnStatePerItem(ChatOnStateList.Item item) {
            
            if (this.userStates.TryGetValue(item.senderId, out UserState current) == true) {
                this.userStates[item.senderId] = (UserState)item.state;
            } else {
                this.userStates.Add(item.senderId, (UserState)item.state);
            }

            RaiseStateChanged(item.senderId, (UserState)item.state);

        }

        public static void RaiseStateChanged(long serverUserId, UserState state) {

            // Does nothing when no callback was ever registered for the id.
            if (BaseManager<FriendsManager>.instance.userStateEvents.TryGetValue(serverUserId, out Item i) == true) {
                if (i.callbacks != null) i.callbacks(serverUserId, state);
            }

        }
        
        public static void RegisterStateChanged(long serverUserId, Action<long, UserState> onStateChanged) {

            // Ids of zero or below count as always online: the callback fires once with Online and
            // is not stored, so it gets no later updates.
            if (serverUserId <= 0L) {
                onStateChanged(serverUserId, UserState.Online);
                return;
            }

            BaseManager<ChatManager>.instance.RegisterOnStateChanged(serverUserId, BaseManager<FriendsManager>.instance.OnStatePerItem);
            
            if (BaseManager<FriendsManager>.instance.userStateEvents.TryGetValue(serverUserId, out Item item) == true) {
                item.callbacks += onStateChanged;
            } else {
                item = new Item();
                item.callbacks += onStateChanged;
                BaseManager<FriendsManager>.instance.userStateEvents.Add(serverUserId, item);
            }
            
            // The callback also fires at once with the current state (cached, or Offline if
            // unknown), so callers need not wait for the first event.
            onStateChanged(serverUserId, GetState(serverUserId));
            
        }
        
        public static void UnregisterStateChanged(long serverUserId, Action<long, UserState> onStateChanged) {

            BaseManager<ChatManager>.instance.UnregisterOnStateChanged(serverUserId, BaseManager<FriendsManager>.instance.OnStatePerItem);

            // The Item stays in the dictionary even when its delegate becomes null, which is why
            // RaiseStateChanged checks callbacks for null.
            if (BaseManager<FriendsManager>.instance.userStateEvents.TryGetValue(serverUserId, out Item item) == true) {
                item.callbacks -= onStateChanged;
            }

        }

        public static UserState GetState(long serverUserId) {

            // Same rule as in RegisterStateChanged: ids of zero or below are reported as Online.
            if (serverUserId <= 0L) return UserState.Online;

            if (BaseManager<FriendsManager>.instance.userStates.TryGetValue(serverUserId, out UserState state) == true) {
                return state;
            }

            return UserState.Offline;

        }

        public static int GetCount() {
            // Counts cached server friends as of the last fetch; bots are not included.
            return BaseManager<FriendsManager>.instance.friendsCache.Count;
        }

        public static bool IsMyFriend(long userId) {
            return BaseManager<FriendsManager>.instance.friendsCache.Any(x => x.serverUserId == userId);
        }

        public static void GetFriends(System.Action<IProfile[]> callback, System.Action<IResponse> onError = null, bool generateBots = false) {

            NetworkManager.FriendGetAll(resp => {

                if (resp.WithError() == true) {
                    if (onError != null) onError.Invoke(resp);
                    return;
                }

                var data = resp.GetData();

                // The pooled list is copied by ToArray before being released, so the callback
                // receives an array that outlives the pooled list.
                var list = ME.ListPool<IProfile>.Get();

                // When requested, bots come first in the list, ahead of server friends.
                if (generateBots == true) {
                    list.AddRange(GetBots());
                }

                // Drops cached profiles whose id is absent from the response, e.g. cache {1,2,3}
                // and response {2,3,4} removes 1; the loop below then updates 2 and 3 and creates
                // 4.
                BaseManager<FriendsManager>.instance.friendsCache.RemoveAll(x => data.list.All(f => f.userId != x.serverUserId));

                foreach (var friendItem in data.list) {

                    var friend = BaseManager<FriendsManager>.instance.ValidateInfo(friendItem);
                    list.Add(friend);

                }

                // The platform receives the same list as the callback, including bots when
                // generateBots is true.
                BaseManager<FriendsManager>.instance.UpdateFriendsList(list);
                callback(list.ToArray());
                ME.ListPool<IProfile>.Release(list);

            });

        }

        private void UpdateFriendsList(List<IProfile> friends) {
            var platform = SocialUtils.GetActive();
            platform.ClearOtherFriends();
            platform.AddOtherFriends(friends);
        }

        //Mapping to Profile
        private IProfile ValidateInfo(ServerApi.FriendListTO.FriendItem fi) {

            Profile local = null;
            // Reusing the cached object means references held elsewhere see the updated info after
            // SetInfo.
            if (this.friendsCache.Any(x => x.serverUserId == fi.userId) == true) {
                local = this.friendsCache.FirstOrDefault(x => x.serverUserId == fi.userId) as Profile;
            } else {
                local = new Profile();
                this.friendsCache.Add(local);
            }

            local.SetInfo(fi);
            
            return local;

        }

        public static IEnumerable<IBotProfile> GetBots() {

            //Generate fake bots
            var bots = BaseManager<FriendsManager>.instance.bots;
            // The bots are rebuilt when the list is null or empty, so with no BotFriendInfo
            // records the database is queried again on every call.
            var isBotsNull = (bots == null || bots.Count == 0);
            if (isBotsNull == true) {

                bots = new List<IBotProfile>();

                var tops = DatabaseManager.GetFiltered<BotFriendInfo>(null);

                for (int i = 0; i < tops.Length; ++i) {
                    var item = new BotProfile();
                    // Each bot can be invited, has a two-way friend connection and belongs to both
                    // the Common and Bots lists.
                    item.SetCanBeInvited(true);
                    item.SetAIComplexity(tops[i].aiComplexity);
                    item.SetInfo(tops[i].data);
                    item.SetIsFriend(MW2.ServerApi.FriendConnection.Both);
                    item.AddToFriendList(FriendsListType.Common);
                    item.AddToFriendList(FriendsListType.Bots);
                    bots.Add(item);
                }
                
                BaseManager<FriendsManager>.instance.bots = bots;

            }

            return bots.Cast<IBotProfile>();

        }

        public static void AcceptForRequest(long userId, Action onSuccess = null, Action<ServerApi.IResponse> onFailed = null) {

            // Uses the same FriendAdd request as Add, but does not refresh the friend list
            // afterwards.
            NetworkManager.FriendAdd(userId, (resp) => {

                if (resp.WithError() == false) {

                    if (onSuccess != null) onSuccess();

                } else {

                    if (onFailed != null) onFailed(resp);

                }

            });

        }

        public static void DeclineForRequest(long userId, Action onSuccess = null, Action<ServerApi.IResponse> onFailed = null) {

            if (onSuccess != null) onSuccess();

        }

        public static void Add(long userId, Action onSuccess = null, Action<ServerApi.IResponse> onFailed = null) {

            // On success the full list is fetched again without bots before onSuccess runs; an
            // error from either request goes to onFailed.
            NetworkManager.FriendAdd(userId, (resp) => {

                if (resp.WithError() == false) {

                    GetFriends(friends => {

                        if (onSuccess != null) onSuccess();

                    }, friendsErr => {

                        if (onFailed != null) onFailed(friendsErr);

                    });

                } else {

                    if (onFailed != null) onFailed(resp);

                }
                    
            });

        }

        public static void Remove(long userId, Action onSuccess = null, Action<ServerApi.IResponse> onFailed = null) {

            NetworkManager.FriendRemove(userId, (resp) => {

                if (resp.WithError() == false) {

                    // The platform list is replaced with the cache alone, so bots added by an
                    // earlier GetFriends are not published again.
                    BaseManager<FriendsManager>.instance.friendsCache.RemoveAll(x => x.serverUserId == userId);
                    BaseManager<FriendsManager>.instance.UpdateFriendsList(BaseManager<FriendsManager>.instance.friendsCache);

                    if (onSuccess != null) onSuccess();

                } else {

                    if (onFailed != null) onFailed(resp);

                }

            });

        }

        public static void Push(string[] socialUserUids, FriendsListType listType, Action<IResponse> callback) {

            // The server response is passed to the callback unchanged, errors included.
            NetworkManager.FriendPush(socialUserUids, listType, (resp) => {

                callback(resp);

            });

        }

        public static WindowBase ShowFriendsScreen(Action<IProfile, string> onFriendInvited, List<long> userIds) {
            WindowBase window = null;
            // Android and iPhone show the mobile screen, and every other platform shows the
            // console screen; both receive the same parameters.
            if (WindowSystem.GetCurrentRuntimePlatform() == UnityEngine.RuntimePlatform.Android ||
                WindowSystem.GetCurrentRuntimePlatform() == UnityEngine.RuntimePlatform.IPhonePlayer) {
                    
                window = WindowSystem.Show<FriendsScreenMobile>(
                    (x) => x.OnParametersPass(onFriendInvited, userIds)
                );
                
            }
            else {
                window = WindowSystem.Show<FriendsScreenConsole>(
                    (x) => x.OnParametersPass(onFriendInvited, userIds)
                );
            }
            
            return window;

        }

        /// <summary>
        /// A class rather than a struct, so `item.callbacks +=` on a looked-up entry changes the
        /// delegate stored in the dictionary.
        /// </summary>
        public class Item {

            public System.Action<long, UserState> callbacks;

        }

    }
    
}
