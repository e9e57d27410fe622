using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ME;
using MW2.Database;
using MW2.Managers.Notifications;
using MW2.ServerApi;
using MW2.ServerApi.Chat;
using MW2.UI.Menu.NotificationsPopup;
using MW2.UI.Social.Login;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Managers {

    /// <summary>
    /// Static facade over a single Service instance; every static member reads instance.service, so
    /// none may be called before Initialize has run.
    /// </summary>
    public class NotificationsManager : BaseManager<NotificationsManager> {

        /// <summary>
        /// Holds the in-memory notification list and the listener delegates. Read and hidden flags
        /// live on the items; removal takes them out of the list.
        /// </summary>
        public class Service {

            public Action<INotification> onNewNotification;
            public Action<INotification> onRemoveNotification;
            public Action onCountChanged;
            public long nextId;
            List<INotification> list;

            public Service() {
                list = new List<INotification>();
            }

            /// <summary>
            /// Local ids count down from nextId, so with nextId at 0 the first call returns -1,
            /// then -2. Negative ids mark notifications the server never saw, and SendMsg skips the
            /// network for them.
            /// </summary>
            public long GetNextId() {
                return this.nextId -= 1;
            }

            /// <summary>
            /// Only items with a positive maximum lifetime are ticked; a lifetime of -1 never
            /// expires.
            /// </summary>
            public void Update(float deltaTime) {
                for (int i = 0; i < this.list.Count; i++) {
                    var n = this.list[i];
                    // An expiring item is cast to NotificationAcceptable, so anything given a
                    // positive lifetime is expected to be that type.
                    if (n.GetLifetimeMax() > 0f) {
                        n.Update(deltaTime);
                        if (n.GetLifetime() <= 0f) {
                            var na = n as NotificationAcceptable;
                            // Expiry declines only while no answer has been given. Decline runs
                            // locally at once, so the status is no longer None on the next frame
                            // and the server-side chain below starts only once.
                            if (na.GetAcceptStatus() == NotificationAcceptStatus.None) {
                                na.Decline();
                                // Removing from the list while the for loop is still running
                                // shifts later items down, so one of them can wait a frame before
                                // it is ticked.
                                NotificationsManager.Decline(na, () => {
                                    NotificationsManager.Remove(n, () => {}, null);
                                    NotificationsManager.ApplyDecline(n, () => {}, null);
                                });
                            }
                        }
                    }
                }
            }

            public void SubscribeForIncoming(Action<INotification> onNewNotification = null, Action onCountChanged = null, Action<INotification> onRemoveNotification = null) {
                if (onNewNotification != null) this.onNewNotification += onNewNotification;
                if (onCountChanged != null) this.onCountChanged += onCountChanged;
                if (onRemoveNotification != null) this.onRemoveNotification += onRemoveNotification;
            }

            public void UnsubscribeForIncoming(Action<INotification> onNewNotification = null, Action onCountChanged = null, Action<INotification> onRemoveNotification = null) {
                if (onNewNotification != null) this.onNewNotification -= onNewNotification;
                if (onCountChanged != null) this.onCountChanged -= onCountChanged;
                if (onRemoveNotification != null) this.onRemoveNotification -= onRemoveNotification;
            }

            public void GetList(Action<List<INotification>> callback, Func<INotification, bool> predicate, Action onFailed = null) {
                this.GetList<INotification>(callback, predicate, onFailed);
            }

            static bool MatchAll<T>(T a) where T : INotification => true;

            public void GetList<T>(Action<List<T>> callback, Func<T, bool> predicate, Action onFailed = null) where T : INotification {
                // A null predicate matches everything.
                predicate = predicate ?? (Func<T, bool>)MatchAll;
                // Hidden items never appear in lists, whatever the predicate says.
                Func<T, bool> required = item => !item.IsHidden() && predicate(item);
                callback(this.list.OfType<T>().Where(required).ToList());
            }

            public void AddNew(INotification notification) {
                // An id of 0 means unassigned and gets a fresh negative local id; the cast assumes
                // every such item derives from NotificationBase.
                if (notification.GetId() == 0) (notification as NotificationBase).id = this.GetNextId();
                // Duplicates are not checked; adding the same id twice lists it twice.
                list.Add(notification);
                if (this.onNewNotification != null) this.onNewNotification(notification);
                if (this.onCountChanged != null) this.onCountChanged();
            }

            public void RemoveNotification(INotification notification) {
                if (notification == null) return;
                // Removes only this reference and fires the events even if the item was not in the
                // list.
                list.Remove(notification);
                if (this.onRemoveNotification != null) this.onRemoveNotification(notification);
                if (this.onCountChanged != null) this.onCountChanged();
            }

            public void HideNotification(INotification notification) {
                if (notification == null) return;
                // Hiding keeps the item in the list but raises the remove event, so listeners
                // treat it as gone while counts exclude it.
                notification.Hide();
                if (this.onRemoveNotification != null) this.onRemoveNotification(notification);
                if (this.onCountChanged != null) this.onCountChanged();
            }

            public void ShowNotification(INotification notification) {
                if (notification == null) return;
                notification.Show();
                if (this.onNewNotification != null) this.onNewNotification(notification);
                if (this.onCountChanged != null) this.onCountChanged();
            }

            public void Remove(INotification notification, Action onSuccess, Action onFailed = null) {
                if (notification == null) { if (onFailed != null) onFailed(); return; }
                var to = new NotifyRemoveRTO();
                to.id = notification.GetId();
                this.SendMsg(to, () => {
                    // Removes every entry that shares the id, not only this reference, before the
                    // close callback and the remove events run.
                    this.list.RemoveAll(x => x.GetId() == notification.GetId());
                    notification.RaiseOnCloseCallback();
                    this.RemoveNotification(notification);
                    if (onSuccess != null) onSuccess();
                }, onFailed);
            }

            public void Accept(INotificationAcceptable notification, Action onSuccess, Action onFailed = null) {
                if (notification == null) { if (onFailed != null) onFailed(); return; }
                var to = new NotifyAcceptRTO();
                to.id = notification.GetId();
                this.SendMsg(to, () => {
                    // Every list entry with this id is marked accepted; each one is cast to
                    // INotificationAcceptable.
                    foreach (var item in this.list) if (item.GetId() == notification.GetId()) (item as INotificationAcceptable).Accept();
                    if (onSuccess != null) onSuccess();
                }, onFailed);
            }

            public void Decline(INotificationAcceptable notification, Action onSuccess, Action onFailed = null) {
                if (notification == null) { if (onFailed != null) onFailed(); return; }
                var to = new NotifyDeclineRTO();
                to.id = notification.GetId();
                this.SendMsg(to, () => {
                    foreach (var item in this.list) if (item.GetId() == notification.GetId()) (item as INotificationAcceptable).Decline();
                    if (onSuccess != null) onSuccess();
                }, onFailed);
            }

            public void SetRead(INotification notification, Action onSuccess, Action onFailed = null) {
                if (notification == null) { if (onFailed != null) onFailed(); return; }
                var to = new NotifyReadRTO();
                to.id = notification.GetId();
                this.SendMsg(to, () => {
                    foreach (var item in this.list) if (item.GetId() == notification.GetId()) item.SetRead();
                    if (this.onCountChanged != null) this.onCountChanged();
                    if (onSuccess != null) onSuccess();
                }, onFailed);
            }

            public void SetRead(List<INotification> notifications, Action onSuccess, Action onFailed = null) {
                if (notifications == null) { if (onFailed != null) onFailed(); return; }
                for (int i = 0; i < notifications.Count; i++) {
                    // Marks the items read locally only; unlike the single-item overload, nothing
                    // is sent to the server.
                    foreach (var item in this.list) if (item.GetId() == notifications[i].GetId()) item.SetRead();
                }
                if (this.onCountChanged != null) this.onCountChanged();
                if (onSuccess != null) onSuccess();
            }

            public void GetCounts(Action<int, int> callback, Func<INotification, bool> predicate, Action onFailed = null) {
                predicate = predicate ?? (a => true);
                var total = this.list.Count(n => !n.IsHidden() && predicate(n));
                // Unread counts only items that are new, not hidden and match the predicate; total
                // ignores the new flag.
                var unread = this.list.Count(n => n.IsNew() && !n.IsHidden() && predicate(n));
                callback(total, unread);
            }

            public void GetUnreadCount(Action<int> callback, Func<INotification, bool> predicate, Action onFailed = null) {
                predicate = predicate ?? (a => true);
                var unread = this.list.Count(n => n.IsNew() && !n.IsHidden() && predicate(n));
                callback(unread);
            }

            void SendMsg<T>(T to, Action onSuccess, Action onFailed = null) where T : NotifyTO {
                // Negative ids exist only on the client and succeed at once without a connection.
                // Ids of 0 and above need a connected chat, otherwise onFailed is called and
                // onSuccess is not.
                if (to.id >= 0) {
                    if (!ChatManager.instance.IsConnected()) {
                        if (onFailed != null) onFailed();
                        return;
                    }
                    ChatManager.instance.SendMsg(to);
                }
                if (onSuccess != null) onSuccess();
            }

            /// <summary>
            /// Sample entries with fixed positive ids; they go to the server when acted on, and ids
            /// 1 to 6 may collide with later ones.
            /// </summary>
            public void Default() {
                this.list.AddRange(new List<INotification>() {
                    new NotificationSystem()
                    {
                        id = 1,
                        timestamp = 1000,
                        isNew = true,
                        lifetime = -1,
                        priority = NotificationPriority.Default,
                        subject = "Notifications|News|New1|Subject",
                        body = "Notifications|News|New1|Body",
                    },
                    new NotificationSystem()
                    {
                        id = 2,
                        timestamp = 2000,
                        isNew = true,
                        lifetime = -1,
                        priority = NotificationPriority.Default,
                        subject = "Notifications|News|New2|Subject",
                        body = "Notifications|News|New2|Body",
                    },
                    new NotificationFriendRequest()
                    {
                        id = 3,
                        timestamp = 3000,
                        isNew = true,
                        lifetime = -1,
                        priority = NotificationPriority.Notice,
                        subject = "Notifications|FriendRequest|Subject",
                        body = "Notifications|FriendRequest|Body",
                        status = NotificationAcceptStatus.None,
                        senderId = 99,
                        senderName = "Alex",
                    },
                    new NotificationGameRequest()
                    {
                        id = 4,
                        timestamp = 3000,
                        isNew = true,
                        lifetime = 45,
                        priority = NotificationPriority.Warning,
                        subject = "Notifications|GameRequest|Subject",
                        body = "Notifications|GameRequest|Body",
                        status = NotificationAcceptStatus.None,
                        senderId = 101,
                        senderName = "Sharik",
                        roomId = 1,
                    },
                    new NotificationFriendAccept()
                    {
                        id = 5,
                        timestamp = 3000,
                        isNew = true,
                        lifetime = -1,
                        priority = NotificationPriority.Default,
                        subject = "Notifications|FriendAccept|Subject",
                        body = "Notifications|FriendAccept|Body",
                        senderId = 101,
                        senderName = "Sharik",
                    },
                    new NotificationFriendDecline()
                    {
                        id = 6,
                        timestamp = 3000,
                        isNew = true,
                        lifetime = -1,
                        priority = NotificationPriority.Default,
                        subject = "Notifications|FriendDecline|Subject",
                        body = "Notifications|FriendDecline|Body",
                        senderId = 102,
                        senderName = "Boba",
                    },
                });
            }
        }

        Service service;

        public NotificationsManager() {
        }

        /// <summary>
        /// The Service is created here, so the static members and LateUpdate have nothing to work
        /// on until this runs.
        /// </summary>
        public override IEnumerator Initialize(System.Action callback) {
            var t = Assets.Scripts.ProfilerTools.GameProfiler.BeginWatch("Notiification manager new Service");
            service = new Service();
            return base.Initialize(callback);
        }

        /// <summary>
        /// Expiry timers follow frame time, so a paused timeScale also pauses invitation expiry.
        /// </summary>
        public void LateUpdate() {
            if (service != null) service.Update(Time.deltaTime);
        }

        public static long GetNextId() {
            return instance.service.GetNextId();
        }

        public static void AddNew(INotification notification) {
            instance.service.AddNew(notification);
        }

        public static void ShowNotification(INotification notification) {
            instance.service.ShowNotification(notification);
        }

        public static void HideNotification(INotification notification) {
            instance.service.HideNotification(notification);
        }

        public static void RemoveNotification(INotification notification) {
            instance.service.RemoveNotification(notification);
        }

        public static void SubscribeForIncoming(Action<INotification> onNewNotification = null, Action onCountChanged = null, Action<INotification> onRemoveNotification = null) {
            instance.service.SubscribeForIncoming(onNewNotification, onCountChanged, onRemoveNotification);
        }

        public static void UnsubscribeForIncoming(Action<INotification> onNewNotification = null, Action onCountChanged = null, Action<INotification> onRemoveNotification = null) {
            instance.service.UnsubscribeForIncoming(onNewNotification, onCountChanged, onRemoveNotification);
        }

        public static void Remove(INotification notification, Action onSuccess, Action onFailed = null) {
            instance.service.Remove(notification, onSuccess, onFailed);
        }

        public static void Accept(INotificationAcceptable notification, Action onSuccess, Action onFailed = null) {
            instance.service.Accept(notification, onSuccess, onFailed);
        }

        public static void Decline(INotificationAcceptable notification, Action onSuccess, Action onFailed = null) {
            instance.service.Decline(notification, onSuccess, onFailed);
        }

        public static void SetRead(INotification notification, Action onSuccess, Action onFailed = null) {
            instance.service.SetRead(notification, onSuccess, onFailed);
        }

        public static void SetRead(List<INotification> notifications, Action onSuccess, Action onFailed = null) {
            instance.service.SetRead(notifications, onSuccess, onFailed);
        }

        public static void GetCounts(Action<int, int> callback, Func<INotification, bool> predicate = null, Action onFailed = null) {
            instance.service.GetCounts(callback, predicate, onFailed);
        }

        public static void GetUnreadCount(Action<int> callback, Func<INotification, bool> predicate = null, Action onFailed = null) {
            instance.service.GetUnreadCount(callback, predicate, onFailed);
        }

        public static void GetList(Action<List<INotification>> callback, Func<INotification, bool> predicate = null, Action onFailed = null) {
            instance.service.GetList(callback, predicate, onFailed);
        }

        public static void GetList<T>(Action<List<T>> callback, Func<T, bool> predicate = null, Action onFailed = null) where T : INotification {
            instance.service.GetList(callback, predicate, onFailed);
        }

        /// <summary>
        /// Carries out the action behind an accepted notification. Merge offers restart the game
        /// whether or not the call succeeds, and onSuccess runs before the restart.
        /// </summary>
        public static void ApplyAccept(INotification notification, Action onSuccess = null, Action<IResponse> onFailed = null, bool declineOthers = true) {
            if (notification is INotificationProfileMerge) {
                var mergeRequest = notification as INotificationProfileMerge;
                NetworkManager.AcceptProfileMerge(mergeRequest.GetSocialId(),
                    SocialUtils.GetDeviceID(), mergeRequest.GetProfileId(),
                    (response) => {
                        if (!response.WithError()) {
                            // On success the stored secure link is cleared and the merged social
                            // id is kept for the next login.
                            PlayerPrefs.DeleteKey(LoginScreen.LocalKey("MW2.Auth.SecureLink"));
                            PlayerPrefs.SetString("User.LastGCId", mergeRequest.GetSocialId());
                            if (onSuccess != null) onSuccess();
                            GameManager.Restart();
                        } else {
                            if (onFailed != null) onFailed(response);
                            GameManager.Restart();
                        }
                    });
            } else if (notification is INotificationGameRequest) {
                var scc = notification as INotificationSender;
                var senderId = scc.GetSenderId();
                var gameRequest = notification as INotificationGameRequest;
                CustomGameManager.AcceptForRequest(senderId, gameRequest.GetRoomId(), gameRequest.GetClientType(), gameRequest.GetBattleType(), () => {
                    // After one game invitation is accepted, every other visible one is declined
                    // in turn, with declineOthers false so the declines do not fan out again.
                    if (declineOthers) {
                        GetList((list) => {
                            ME.Utilities.CallInSequence(() => { }, list, (item, c) => {
                                var g = item as INotificationGameRequest;
                                // The accepted one is skipped by id, but c() must still be called
                                // so the sequence moves on.
                                if (g.GetId() == notification.GetId()) {
                                    c();
                                    return;
                                }
                                // Each item in the list is cast to INotificationGameRequest, which
                                // the filter passed to GetList ensures.
                                ApplyDecline(item, () => { c(); }, null, false);
                            }, true);
                        }, n => n is INotificationGameRequest);
                    }
                    // The popup is closed before onSuccess so the caller does not keep acting on a
                    // popup that is being hidden.
                    var window = WindowSystem.FindOpened<NotificationsPopupScreen>();
                    if (window != null) window.Hide();
                    if (onSuccess != null) onSuccess.Invoke();
                }, (resp) => {
                    GameManager.RaiseError(resp);
                    if (onFailed != null) onFailed(resp);
                });
            } else if (notification is INotificationFriendRequest) {
                var scc = notification as INotificationSender;
                var senderId = scc.GetSenderId();
                FriendsManager.AcceptForRequest(senderId, onSuccess, onFailed);
            }
        }

        /// <summary>
        /// Declining a merge offer still calls AcceptProfileMerge, passing the current local
        /// profile id instead of the offered one, and the game restarts in both outcomes.
        /// </summary>
        public static void ApplyDecline(INotification notification, Action onSuccess = null, Action<IResponse> onFailed = null, bool declineOthers = true) {
            if (notification is INotificationProfileMerge) {
                var mergeRequest = notification as INotificationProfileMerge;
                NetworkManager.AcceptProfileMerge(mergeRequest.GetSocialId(),
                    SocialUtils.GetDeviceID(), SocialUtils.GetActive().GetLocalProfile().serverUserId,
                    (response) => {
                        if (!response.WithError()) {
                            PlayerPrefs.DeleteKey(LoginScreen.LocalKey("MW2.Auth.SecureLink"));
                            PlayerPrefs.SetString("User.LastGCId", mergeRequest.GetSocialId());
                            if (onSuccess != null) onSuccess();
                            GameManager.Restart();
                        } else {
                            if (onFailed != null) onFailed(response);
                            GameManager.Restart();
                        }
                    });
            } else if (notification is INotificationGameRequest) {
                // Other invitations from the same sender are declined, removed and then applied
                // one by one; a false declineOthers stops the recursion.
                if (declineOthers) {
                    var gCurrent = notification as INotificationGameRequest;
                    GetList((list) => {
                        ME.Utilities.CallInSequence(() => { }, list, (item, c) => {
                            var gNext = item as INotificationGameRequest;
                            if (gNext.GetId() == notification.GetId() || gNext.GetSenderId() != gCurrent.GetSenderId()) {
                                c();
                                return;
                            }
                            Decline(gNext, () => {
                                Remove(gNext, () => { }, null);
                                ApplyDecline(gNext, () => { c(); }, null, false);
                            }, null);
                        }, true);
                    }, n => n is INotificationGameRequest);
                }
                var scc = notification as INotificationSender;
                var senderId = scc.GetSenderId();
                var gameRequest = notification as INotificationGameRequest;
                // DeclineForRequest is not awaited, so the game session is ended straight away
                // regardless of its outcome.
                CustomGameManager.DeclineForRequest(senderId, gameRequest.GetRoomId(), onSuccess, onFailed);
                SocialUtils.GetActive().EndGameSession(gameRequest.GetRoomId());
            } else if (notification is INotificationFriendRequest) {
                var scc = notification as INotificationSender;
                var senderId = scc.GetSenderId();
                FriendsManager.DeclineForRequest(senderId, onSuccess, onFailed);
            }
        }
    }
}
