/*
 * Keeps one connection to the chat server and routes everything that passes over it. Outgoing
 * messages are sent as a type byte plus UTF-8 JSON. Anything sent while a connection attempt is
 * running waits in a queue and is flushed or dropped when the attempt ends. Incoming messages are
 * read in Update and dispatched by type to events, to the online-user list, to notifications and
 * to callbacks keyed by user id. The local presence (whereIs and state) is batched by a coroutine
 * so that only the newest value is sent. Initialize must run before InitializeAfterAuth, which
 * opens the first connection unless the game is in offline mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using Assets.Scripts.ProfilerTools;
using MW2.ServerApi;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Extensions.Net;
using UnityEngine.UI.Windows;
using MW2.UI.Menu;
using MW2.Gameplay;
using MW2.Managers;

namespace MW2.Managers
{
    using ServerApi.Chat;

    using Network;
    using Notifications;
    using SocialPlatforms;
    using UI;
    using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

    /// <summary>
    /// Manager for the chat connection. Fields marked NonSerialized hold the connection and backoff
    /// state, which is only meaningful at runtime.
    /// </summary>
    public class ChatManager : BaseManager<ChatManager>
    {
        /// <summary>
        /// Subscribers for one user id, combined into a single multicast delegate with += and -=.
        /// </summary>
        public class Item
        {
            public Action<ChatOnStateList.Item> callbacks;
        }

        /// <summary>
        /// Event types for the four kinds of message that listeners can subscribe to.
        /// </summary>
        public class OnMessageEvent : ME.Events.SimpleEvent<ChatMsg> { };
        public class OnMemberEvent : ME.Events.SimpleEvent<ChatMember> { };
        public class OnHistoryEvent : ME.Events.SimpleEvent<ChatHistory> { };
        public class OnStateListEvent : ME.Events.SimpleEvent<ChatOnStateList> { };

        /// <summary>
        /// Set whenever the watched ids change. Update then sends one ChatRegisterOnStateList and
        /// clears the flag, so several registrations in the same frame produce a single message.
        /// </summary>
        private bool stateDirty               = false;
        /// <summary>
        /// Taken from ChatMember.count on member events, and from the list length on member-list
        /// messages.
        /// </summary>
        private int usersOnline               = 0;

        // For connecting and reconnecting
        [System.NonSerialized] private AuthTO authTO = null;
        /// <summary>
        /// True while a connect attempt is in flight. It blocks a second Connect and makes SendMsg
        /// queue instead of drop. It is cleared in the connect callback or by Close.
        /// </summary>
        [System.NonSerialized] private bool connecting;
        /// <summary>
        /// Start time of the last connect attempt. Starting at the epoch makes the elapsed time
        /// huge, so the first Reconnect is never held back.
        /// </summary>
        [System.NonSerialized] private DateTime connectDT = TimeSyncCore.Jan1st1970;
        [System.NonSerialized] private bool needReconnect;
        /// <summary>
        /// Backoff bounds. After each failed attempt the delay doubles and is capped at the
        /// maximum: 5, 10, 20, 40, 80, 160, 320, 640 seconds. A success resets it to 5.
        /// </summary>
        [System.NonSerialized] private int minDelay       = 5;
        [System.NonSerialized] private int maxDelay       = 640;
        [System.NonSerialized] private int reconnectDelay = 5;
        /// <summary>
        /// Realtime deadline that limits the idle update on screen transitions to one every 60
        /// seconds.
        /// </summary>
        private float nextUpdateTs;

        private readonly OnMessageEvent onMessage         = new OnMessageEvent();
        private readonly OnMemberEvent onMember           = new OnMemberEvent();
        private readonly OnHistoryEvent onHistory         = new OnHistoryEvent();
        private readonly OnStateListEvent onStateList     = new OnStateListEvent();

        /// <summary>
        /// Per-user state subscribers keyed by server user id. These keys, together with
        /// friendsIds, form the set of ids sent to the server.
        /// </summary>
        private readonly Dictionary<long, Item> stateCallbacks = new Dictionary<long, Item>();

        private readonly List<long> friendsIds     = new List<long>();
        private readonly NetClient net             = new NetClient();
        private readonly List<ChatMemberList.Item> users = new List<ChatMemberList.Item>();
        /// <summary>
        /// Messages held while a connection attempt is running. OnConnect sends them in order on
        /// success and discards them on failure.
        /// </summary>
        private readonly List<ChatTO> outQueue     = new List<ChatTO>();
        /// <summary>
        /// The last state list received, replayed to callbacks whenever a new subscription is
        /// added.
        /// </summary>
        private ChatOnStateList lastChangeList;

        /* State system */
        public byte whereIs                   = 0;
        /// <summary>
        /// The local presence values sent in ChatSetState and handed to the local user's own
        /// callbacks.
        /// </summary>
        public byte state                     = 0;
        /// <summary>
        /// Realtime of the last SetState, used by UpdateState to refresh the state after 10
        /// seconds.
        /// </summary>
        private float lastStateTime           = 0f;
        private const float CHAT_STATE_TIMEOUT = 3f;
        /// <summary>
        /// Countdown shared by every SetUserData coroutine. It is not reset per call, and each send
        /// adds 3 seconds back to it.
        /// </summary>
        private float timer                    = CHAT_STATE_TIMEOUT;
        /// <summary>
        /// Generation counter. Each SetWhereIs or SetState increments it, and only the coroutine
        /// holding the current value may send.
        /// </summary>
        private int iteration = 0;

        public ChatManager() : base() { }

        /// <summary>
        /// Builds the localization key from the runtime type name, for example
        /// "Managers|ChatManager".
        /// </summary>
        public override LocalizationKey GetCaption()
        {
            return new LocalizationKey(string.Format("Managers|{0}", this.GetType().Name));
        }

        /// <summary>
        /// Removes the same handlers that Initialize and InitializeAfterAuth add.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            WindowSystem.onTransition.RemoveListener(this.OnScreenTransition);
            WindowSystemInput.onAnyPointerDown.RemoveListener(this.OnAnyKey);

            UnityAPIManager.onApplicationPause.RemoveListener(this.OnApplicationPauseEvent);
            UnityAPIManager.onApplicationFocus.RemoveListener(this.OnApplicationFocusEvent);

            MW2.Managers.OfflineManager.onModeChanged -= this.OnOfflineModeChanged;
        }

        /// <summary>
        /// OnStateListPerItem is registered here so that every server state list is fanned out to
        /// the per-user callbacks in stateCallbacks.
        /// </summary>
        public override IEnumerator Initialize(Action callback)
        {
            this.net.SetName("chat");
            this.RegisterOnStateList(this.OnStateListPerItem);
            WindowSystem.onTransition.AddListener(this.OnScreenTransition);
            WindowSystemInput.onAnyPointerDown.AddListener(this.OnAnyKey);

            UnityAPIManager.onApplicationPause.AddListener(this.OnApplicationPauseEvent);
            UnityAPIManager.onApplicationFocus.AddListener(this.OnApplicationFocusEvent);

            return base.Initialize(callback);
        }

        /// <summary>
        /// In offline mode no connection is opened and needReconnect stays false. Removing the
        /// handler before adding it keeps a single subscription if this runs more than once.
        /// </summary>
        public override IEnumerator InitializeAfterAuth(Action callback)
        {
            this.needReconnect = !SocialUtils.IsOfflineMode();
            if (this.needReconnect == true)
            {
                this.ConnectInitial();
            }

            MW2.Managers.OfflineManager.onModeChanged -= this.OnOfflineModeChanged;
            MW2.Managers.OfflineManager.onModeChanged += this.OnOfflineModeChanged;

            return base.InitializeAfterAuth(callback);
        }

        /// <summary>
        /// Going online connects right away only when messages are waiting in outQueue. Otherwise
        /// the next SendMsg triggers Reconnect.
        /// </summary>
        private void OnOfflineModeChanged(Boolean offlineMode)
        {
            this.needReconnect = !offlineMode;

            if (this.needReconnect == true && this.outQueue.Count > 0)
            {
                this.ConnectInitial();
            }
        }

        /// <summary>
        /// Every window transition may reset whereIs to Idle, but at most once per 60 seconds of
        /// real time.
        /// </summary>
        private void OnScreenTransition(Int32 index, Int32 fromId, Int32 toId, Boolean hide)
        {
            if (Time.realtimeSinceStartup > this.nextUpdateTs)
            {
                BaseManager<ChatManager>.instance.SetWhereIs((byte)ChatWhereIs.Idle);
                this.nextUpdateTs = Time.realtimeSinceStartup + 60f;
            }
        }

        /// <summary>
        /// Authenticates with the id and name from the active local profile. The AuthTO is kept
        /// only if the connection succeeds.
        /// </summary>
        private void ConnectInitial()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            this.Connect(new AuthTO()
            {
                id = profile.serverUserId,
                name = profile.userName,
            }, (success) => {
                this.OnConnect(success);
            });
        }

        /// <summary>
        /// Sends the unchanged state again, which refreshes lastStateTime and schedules a
        /// ChatSetState.
        /// </summary>
        public void OnApplicationFocusEvent(Boolean focus)
        {
            if (this == null) return;

            this.SetState(this.state);
        }

        public void OnApplicationPauseEvent(Boolean pause)
        {
            if (this == null) return;

            this.SetState(this.state);
        }

        /// <summary>
        /// The first check applies when the delay is at its minimum, which happens at start or
        /// after a success. If the last attempt began less than 20 seconds ago, the next retry is
        /// pushed out to 640 seconds. A retry happens only when not already connecting, when an
        /// earlier success has stored authTO, and when more than reconnectDelay seconds have passed
        /// since connectDT. For example, with a delay of 40 and an attempt started 30 seconds ago,
        /// nothing is done.
        /// </summary>
        private void Reconnect()
        {
            var seconds = (DateTime.UtcNow - this.connectDT).TotalSeconds;
            if (this.connecting == false && this.reconnectDelay == this.minDelay && seconds < 20d)
            {
                this.reconnectDelay = this.maxDelay;
            }

            if (this.connecting == false && this.authTO != null && seconds > this.reconnectDelay)
            {
                var newHost = BaseManager<UsersManager>.instance.GetLinkHost();

                this.Connect(this.authTO, (success) =>
                {
                    this.OnConnect(success);
                });
            }
        }

        /// <summary>
        /// Called after every connect result. On success the queued messages go out in order, after
        /// the auth message that Connect already sent. On failure they are discarded.
        /// </summary>
        private void OnConnect(Boolean success)
        {
            if (success == true)
            {
                for (int i = 0; i < this.outQueue.Count; ++i)
                {
                    this._SendMsg(this.outQueue[i]);
                }
                
                this.outQueue.Clear();
            }
            else if (this.outQueue.Count > 0)
            {
                this.outQueue.Clear();
            }
        }

        /// <summary>
        /// If already connected, reports true immediately. If an attempt is running, it logs and
        /// returns without calling onResult. Otherwise it starts the attempt and sets the backoff
        /// in the callback. On success the auth message goes first, using AuthTO.version as its
        /// type byte.
        /// </summary>
        private void Connect(AuthTO authTO, Action<Boolean> onResult = null)
        {
            if (this.net.Connected() == true)
            {
                if (onResult != null) onResult(true);
                return;
            }

            if (this.connecting == true)
            {
                GameLog.LogError("Chat, Is already connecting");
                return;
            }

            this.connectDT = DateTime.UtcNow;
            this.connecting = true;
            var host = BaseManager<UsersManager>.instance.GetLinkHost();
            this.net.Connect(host, BaseManager<UsersManager>.instance.GetLinkPort(), (bool b) =>
            {
                var seconds = (DateTime.UtcNow - this.connectDT).TotalSeconds;
                this.reconnectDelay = !b ? System.Math.Min(this.reconnectDelay * 2, this.maxDelay) : this.minDelay;

                if (b == true)
                {
                    this.net.SendMsg(AuthTO.version, this.SerializeB(authTO));
                    this.authTO = authTO;
                }

                this.connecting = false;
                if (onResult != null) onResult(b);
            });

            // The receive handler is assigned on every attempt that actually starts.
            this.net.onRecMsg = this.OnRecMsg;
        }

        public bool IsConnected()
        {
            return this.net.Connected();
        }

        /// <summary>
        /// ReceiveMsg delivers any pending data through OnRecMsg. A pending registration then sends
        /// the union of subscribed ids and friend ids, with duplicates removed by the HashSet. The
        /// flag is cleared whether SendMsg sent the message or dropped it.
        /// </summary>
        private void Update()
        {
            this.net.ReceiveMsg();

            if (this.stateDirty == true)
            {
                var ks = new HashSet<long>(this.stateCallbacks.Keys);
                ks.UnionWith(this.friendsIds);
                var msg = new ChatRegisterOnStateList() { senderIds = new List<long>(ks) };
                this.SendMsg(msg);
                this.stateDirty = false;
            }
        }

        /// <summary>
        /// Nothing is sent until a connection has authenticated, or after Close. When disconnected,
        /// it may start a reconnect, and it queues the message only if an attempt is then running;
        /// otherwise the message is dropped. When connected, it sends at once.
        /// </summary>
        public void SendMsg<T>(T to) where T : ChatTO
        {
            if (this.authTO == null)
            {
                return;
            }

            if (this.net.Connected() == false)
            {
                if (this.needReconnect == true)
                {
                    this.Reconnect();
                }

                if (this.connecting == true)
                {
                    this.outQueue.Add(to);
                }
            }
            else
            {
                this._SendMsg(to);
            }
        }

        /// <summary>
        /// The wire type is the byte from GetTypeTO, and the payload is the JSON text in UTF-8.
        /// </summary>
        private void _SendMsg<T>(T chatTO) where T : ChatTO
        {
            if (BaseManager<NetworkManager>.instance.board.logTcp == true)
            {
                GameLog.Log(string.Format("Cat LOG, Send = {0}", JSON.Serialize(chatTO)));
            }

            var data = this.Serialize(chatTO);
            this.net.SendMsg((byte)chatTO.GetTypeTO(), data);
        }

        /// <summary>
        /// Takes the same path as SendMsg, including queueing and dropping.
        /// </summary>
        public void SendMsgSilently<T>(T chatTO) where T : ChatTO
        {
            this.SendMsg(chatTO);
        }

        /// <summary>
        /// Only the low byte of the received type is used to select the message kind.
        /// </summary>
        private void OnRecMsg(short typeShort, byte[] data)
        {
            var type = (Type)(byte)typeShort;

            if (BaseManager<NetworkManager>.instance.board.logTcp == true)
            {
            }

            if (type == ServerApi.Chat.Type.OnMsg)
            {
                var msg = this.Deserialize<ChatMsg>(data);
                this.onMessage.Invoke(msg);
            }
            else if (type == ServerApi.Chat.Type.OnMember)
            {
                // An added member is appended. A removed one deletes every entry with that
                // senderId. The online count always comes from the server's count field, not from
                // the list length.
                var msg = this.Deserialize<ChatMember>(data);
                if (msg.added == true)
                {
                    users.Add(new ChatMemberList.Item()
                    {
                        senderId = msg.senderId,
                        sender = msg.sender,
                    });
                }
                else
                {
                    users.RemoveAll((i) => i.senderId == msg.senderId);
                }
                usersOnline = msg.count;
                this.onMember.Invoke(msg);
            }
            else if (type == ServerApi.Chat.Type.OnMemberList)
            {
                // Replaces the whole user list, so usersOnline becomes the length of that list.
                var msg = this.Deserialize<ChatMemberList>(data);
                users.Clear();
                users.AddRange(msg.list);
                usersOnline = users.Count;
            }
            else if (type == ServerApi.Chat.Type.OnHistory)
            {
                // History listeners fire once and are then removed, so each GetHistory callback
                // receives only one reply.
                var msg = this.Deserialize<ChatHistory>(data);
                this.onHistory.Invoke(msg);
                this.onHistory.RemoveAllListeners();
            }
            else if (type == ServerApi.Chat.Type.OnStateList)
            {
                var msg = this.Deserialize<ChatOnStateList>(data);
                // Listeners include OnStateListPerItem, which passes each item on to its user's
                // callbacks.
                this.onStateList.Invoke(msg);

                if (BaseManager<NetworkManager>.instance.board.logTcp == true)
                {
                    GameLog.LogNetwork(string.Format("Cat LOG, {0}", JSON.Serialize(msg)));
                }
            }
            else
            {
                // Other types are decoded as notifications only when bit 0x10 is set. For example,
                // 0x13 & 0x10 is 0x10 and the message is decoded, while 0x03 is ignored.
                var n = (byte)typeShort;
                if ((n & 0x10) == 0x10)
                {
                    this.DecodeNotifyMsg(type, data);
                }
            }
        }

        /// <summary>
        /// Each known notification type is deserialized into its TO and added to
        /// NotificationsManager with the fixed timestamp 1000, marked as new. Types that match no
        /// branch are ignored.
        /// </summary>
        public void DecodeNotifyMsg(Type type, byte[] data)
        {
            if (type == ServerApi.Chat.Type.OnNotifyBase)
            {
                var msg = this.Deserialize<NotifySystemTO>(data);

                // Subject and body come from the server as keys. A lifetime of -1 is used here,
                // while game requests and spectator invites use 30.
                var item = new NotificationSystem() {
                    id = msg.id,
                    timestamp = 1000L,
                    isNew = true,
                    lifetime = -1f,
                    priority = NotificationPriority.Warning,
                    subject = msg.subjectRK,
                    body = msg.bodyRK,
                };
                NotificationsManager.AddNew(item);
            }
            else if (type == ServerApi.Chat.Type.OnNotifyFriendRequest)
            {
                var msg = this.Deserialize<NotifyFriendRequestTO>(data);
                var item = new NotificationFriendRequest() {
                    id = msg.id,
                    timestamp = 1000L,
                    isNew = true,
                    lifetime = -1f,
                    priority = NotificationPriority.Warning,
                    subject = "Notifications|FriendRequest|Subject",
                    body = "Notifications|FriendRequest|Body",

                    senderId = msg.senderId,
                    senderName = msg.senderName,
                };
                NotificationsManager.AddNew(item);
            }
            else if (type == ServerApi.Chat.Type.OnNotifyFriendAccept)
            {
                var msg = this.Deserialize<NotifyFriendAcceptTO>(data);
                var item = new NotificationFriendAccept() {
                    id = msg.id,
                    timestamp = 1000L,
                    isNew = true,
                    lifetime = -1f,
                    priority = NotificationPriority.Warning,
                    subject = "Notifications|FriendAccept|Subject",
                    body = "Notifications|FriendAccept|Body",

                    senderId = msg.senderId,
                    senderName = msg.senderName,
                };
                NotificationsManager.AddNew(item);
            }
            else if (type == ServerApi.Chat.Type.OnNotifyFriendDecline)
            {
                var msg = this.Deserialize<NotifyFriendDeclineTO>(data);
                var item = new NotificationFriendDecline() {
                    id = msg.id,
                    timestamp = 1000L,
                    isNew = true,
                    lifetime = -1f,
                    priority = NotificationPriority.Warning,
                    subject = "Notifications|FriendDecline|Subject",
                    body = "Notifications|FriendDecline|Body",

                    senderId = msg.senderId,
                    senderName = msg.senderName,
                };
                NotificationsManager.AddNew(item);
            }
            else if (type == ServerApi.Chat.Type.OnNotifyGameRequest)
            {
                var msg = this.Deserialize<NotifyGameRequestTO>(data);
                // The matcher arrives as a number and is cast to BattleType. Unranked2x2 selects
                // the 2x2 subject and body keys.
                var matcher = (BattleType)(byte)msg.matcher;
                var item = new NotificationGameRequest() {
                    id = msg.id,
                    timestamp = 1000L,
                    isNew = true,
                    lifetime = 30f,
                    priority = NotificationPriority.Warning,
                    subject = matcher == BattleType.Unranked2x2 ? "Notifications|GameRequest2x2|Subject" : "Notifications|GameRequest|Subject",
                    body = matcher == BattleType.Unranked2x2 ? "Notifications|GameRequest2x2|Body" : "Notifications|GameRequest|Body",

                    senderId = msg.senderId,
                    senderName = msg.senderName,
                    roomId = msg.roomId,
                    matcher = matcher,
                    clientType = MultiplayerCustomTab.ClientType.Client,
                };
                NotificationsManager.AddNew(item);
            }
            else if (type == ServerApi.Chat.Type.OnNotifySpectatorInvite)
            {
                var msg = this.Deserialize<NotifySpectatorInviteTO>(data);
                // A spectator invite reuses the game request notification with the Spectator
                // client type and leaves matcher unset.
                var item = new NotificationGameRequest() {
                    id = msg.id,
                    timestamp = 1000L,
                    isNew = true,
                    lifetime = 30f,
                    priority = NotificationPriority.Warning,
                    subject = "Notifications|SpectatorGameRequest|Subject",
                    body = "Notifications|SpectatorGameRequest|Body",

                    senderId = msg.senderId,
                    senderName = msg.senderName,
                    roomId = msg.roomId,
                    clientType = MultiplayerCustomTab.ClientType.Spectator,
                };
                NotificationsManager.AddNew(item);
            }
            else if (type == ServerApi.Chat.Type.OnNotifyConsoleAction)
            {
                var msg = this.Deserialize<NotifyConsoleActionTO>(data);
                // Console actions carry no subject or body and use Default priority.
                var item = new NotificationConsoleAction() {
                    id = msg.id,
                    timestamp = 1000L,
                    isNew = true,
                    lifetime = -1f,
                    priority = NotificationPriority.Default,

                    action = msg.action,
                };
                NotificationsManager.AddNew(item);
            }
        }

        /// <summary>
        /// Returns early on a null list, which also covers the replay from RegisterOnStateChanged
        /// before any list has arrived. Items whose senderId has no subscriber are skipped.
        /// </summary>
        private void OnStateListPerItem(ChatOnStateList msg)
        {
            if (msg == null || msg.list == null) return;

            this.lastChangeList = msg;

            foreach (var item in msg.list)
            {
                Item state;
                if (this.stateCallbacks.TryGetValue(item.senderId, out state) == true)
                {
                    if (state.callbacks != null)
                    {
                        state.callbacks(item);
                    }
                }
            }
        }

        /// <summary>
        /// Same UTF-8 JSON round trip as the private helpers. SerializeB encodes the auth message.
        /// </summary>
        protected T DeserializeB<T>(byte[] data)
        {
            return JSON.Deserialize<T>(Encoding.UTF8.GetString(data, 0, data.Length));
        }

        protected byte[] SerializeB<T>(T data)
        {
            return Encoding.UTF8.GetBytes(JSON.Serialize(data));
        }

        private T Deserialize<T>(byte[] data)
        {
            return JSON.Deserialize<T>(Encoding.UTF8.GetString(data, 0, data.Length));
        }

        private byte[] Serialize<T>(T data)
        {
            return Encoding.UTF8.GetBytes(JSON.Serialize(data));
        }

        /// <summary>
        /// Adds a listener for incoming chat messages. Removal goes through UnregisterOnMessage.
        /// </summary>
        public void RegisterOnMessage(Action<ChatMsg> callback)
        {
            this.onMessage.AddListener(callback);
        }

        public void UnregisterOnMessage(Action<ChatMsg> callback)
        {
            this.onMessage.RemoveListener(callback);
        }

        /// <summary>
        /// The listener is added before the request is sent. If SendMsg drops the request, the
        /// listener waits for a later history reply.
        /// </summary>
        public void GetHistory(Action<ChatHistory> callback)
        {
            this.onHistory.AddListener(callback);
            this.SendMsg(ServerApi.Chat.GetHistory.instance);
        }

        /// <summary>
        /// Sends after the shared timer runs out and immediately tells the local user's own
        /// subscribers.
        /// </summary>
        public void SetWhereIs(byte v)
        {
            if (this == null) return;

            this.whereIs = v;
            ME.Coroutines.Run(SetUserData(++this.iteration), null);

            this.UpdateLocalStates();
        }

        /// <summary>
        /// Same as SetWhereIs, and also stamps lastStateTime for UpdateState.
        /// </summary>
        public void SetState(byte v)
        {
            if (this == null) return;

            this.state = v;
            this.lastStateTime = Time.realtimeSinceStartup;
            ME.Coroutines.Run(SetUserData(++this.iteration), null);

            this.UpdateLocalStates();
        }

        /// <summary>
        /// Outside a battle, on pointer input, it sends the current state again once 10 seconds
        /// have passed since the last SetState.
        /// </summary>
        public void UpdateState()
        {
            if (MW2.Gameplay.Battle.current == null)
            {
                var currentTime = Time.realtimeSinceStartup;
                if (currentTime >= this.lastStateTime + 10f)
                {
                    this.SetState(this.state);
                }
            }
        }

        public void OnAnyKey()
        {
            this.UpdateState();
        }

        /// <summary>
        /// Local subscribers to the user's own id see a change right away, without waiting for a
        /// server state list.
        /// </summary>
        private void UpdateLocalStates()
        {
            if (SocialUtils.GetActive() == null) return;

            var userId = SocialUtils.GetActive().GetLocalProfile().serverUserId;
            Item state;
            if (this.stateCallbacks.TryGetValue(userId, out state) == true)
            {
                if (state.callbacks != null)
                {
                    state.callbacks(new ChatOnStateList.Item() {
                        whereIs = this.whereIs,
                        state = this.state,
                        senderId = userId,
                    });
                }
            }
        }

        /// <summary>
        /// Batches presence updates. An older coroutine exits at its next step once iteration has
        /// moved on. The newest one lowers the shared timer by deltaTime each step. When the timer
        /// reaches zero it sends whereIs and state, then adds 3 seconds. For example, two calls 1
        /// second apart leave only the second running, and it sends about 3 seconds after the first
        /// call with the newest values.
        /// </summary>
        private IEnumerator<byte> SetUserData(int iteration)
        {
            if (this == null) yield break;
            
            while (this.timer > 0)
            {
                if (this == null) yield break;
                if (this.iteration != iteration) yield break;

                this.timer -= Time.deltaTime;
                yield return 0;
            }
            
            if (this == null) yield break;

            if (this.iteration == iteration)
            {
                this.timer += CHAT_STATE_TIMEOUT;
                this.SendMsgSilently(new ChatSetState()
                {
                    whereIs = this.whereIs,
                    state = this.state,
                });
            }
        }
        
        /// <summary>
        /// Returns the internal list itself, which changes as member messages arrive.
        /// </summary>
        public List<ChatMemberList.Item> GetUsers()
        {
            return this.users;
        }

        /// <summary>
        /// Returns the last online count set by a member event or a member list.
        /// </summary>
        public int GetUsersOnline()
        {
            return this.usersOnline;
        }

        /// <summary>
        /// Adds a listener that fires on each member join or leave, after users and usersOnline are
        /// updated.
        /// </summary>
        public void RegisterOnMember(Action<ChatMember> callback)
        {
            this.onMember.AddListener(callback);
        }

        public void UnregisterOnMember(Action<ChatMember> callback)
        {
            this.onMember.RemoveListener(callback);
        }
        
        public void RegisterOnStateList(Action<ChatOnStateList> callback)
        {
            this.onStateList.AddListener(callback);
        }

        public void UnregisterOnStateList(Action<ChatOnStateList> callback)
        {
            this.onStateList.RemoveListener(callback);
        }

        /// <summary>
        /// Sends a null id list, clears every per-user subscriber and removes all state-list
        /// listeners. This includes OnStateListPerItem, so later per-user callbacks get no server
        /// lists until it is registered again.
        /// </summary>
        public void UnregisterOnStateListAll()
        {
            var msg = new ChatRegisterOnStateList() { senderIds = null };
            this.SendMsg(msg);
            this.stateCallbacks.Clear();
            this.onStateList.RemoveAllListeners();
        }
        
        /// <summary>
        /// Combines the callback with any existing ones for this id. It replays the last list to
        /// every subscriber in that list, not just the new one, and marks the id set for sending.
        /// </summary>
        public void RegisterOnStateChanged(long senderId, Action<ChatOnStateList.Item> callback)
        {
            Item state;
            if (this.stateCallbacks.TryGetValue(senderId, out state) == true)
            {
                state.callbacks += callback;
            }
            else
            {
                state = new Item() {
                    callbacks = null,
                };
                state.callbacks += callback;
                this.stateCallbacks.Add(senderId, state);
            }

            this.OnStateListPerItem(this.lastChangeList);

            this.stateDirty = true;
        }

        /// <summary>
        /// Removes only the delegate. The dictionary entry stays, so the id is still registered
        /// with the server.
        /// </summary>
        public void UnregisterOnStateChanged(long senderId, Action<ChatOnStateList.Item> callback)
        {
            Item state;
            if (this.stateCallbacks.TryGetValue(senderId, out state) == true)
            {
                state.callbacks -= callback;
            }
        }
        
        /// <summary>
        /// Profiles without a positive server id are ignored.
        /// </summary>
        public void RegisterOnStateChanged(IProfile sender, Action<ChatOnStateList.Item> callback)
        {
            if (sender.serverUserId > 0L) this.RegisterOnStateChanged(sender.serverUserId, callback);
        }

        public void UnregisterOnStateChanged(IProfile sender, Action<ChatOnStateList.Item> callback)
        {
            if (sender.serverUserId > 0L) this.UnregisterOnStateChanged(sender.serverUserId, callback);
        }

        /// <summary>
        /// Replaces the friend id set and schedules a new registration in Update.
        /// </summary>
        public void UpdateOnStateChangedFriends(IEnumerable<long> ids)
        {
            this.friendsIds.Clear();
            this.friendsIds.AddRange(ids);
            this.stateDirty = true;
        }

        /// <summary>
        /// Clearing authTO stops SendMsg and Reconnect until a later ConnectInitial succeeds.
        /// </summary>
        public void Close()
        {
            this.authTO = null;
            this.net.Close();
            this.connecting = false;
        }

        public void OnApplicationQuit()
        {
            this.Close();
        }
    }

    /// <summary>
    /// JSON helpers built on Tiny.Json. The B variants convert to and from UTF-8 bytes.
    /// </summary>
    public static class JSONT
    {
        private static Encoding enc = Encoding.UTF8;

        public static string Serialize<T>(T data)
        {
            return SerializeT(data);
        }

        public static T Deserialize<T>(string data)
        {
            return DeserializeT<T>(data);
        }

        public static byte[] SerializeB<T>(T data)
        {
            var str = UnityEngine.UI.Windows.Extensions.Tiny.Json.Encode(data);
            return enc.GetBytes(str);
        }

        public static T DeserializeB<T>(byte[] data)
        {
            return UnityEngine.UI.Windows.Extensions.Tiny.Json.Decode<T>(enc.GetString(data, 0, data.Length));
        }

        public static string SerializeT<T>(T data)
        {
            return UnityEngine.UI.Windows.Extensions.Tiny.Json.Encode(data);
        }

        public static T DeserializeT<T>(string data)
        {
            return UnityEngine.UI.Windows.Extensions.Tiny.Json.Decode<T>(data);
        }
    }

    /// <summary>
    /// JSON helpers built on FullSerializer. ChatManager uses them for every chat payload.
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// The result of TrySerialize is not checked, and the printed JSON has no whitespace.
        /// </summary>
        public static string Serialize<T>(T source)
        {
            FullSerializer.fsData data;
            var serializer = new FullSerializer.fsSerializer();
            serializer.TrySerialize(source, out data);
            return FullSerializer.fsJsonPrinter.CompressedJson(data);
        }

        /// <summary>
        /// Returns default for null input, and for "{}" without parsing it. Parse and deserialize
        /// exceptions are swallowed, and whatever result holds is returned.
        /// </summary>
        public static T Deserialize<T>(string data)
        {
            var result = default(T);

            if (data == null) return result;

            try
            {
                if (data != "{}")
                {
                    FullSerializer.fsData fsdata = FullSerializer.fsJsonParser.Parse((string)data);
                    var serializer = new FullSerializer.fsSerializer();
                    serializer.TryDeserialize(fsdata, ref result);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Returns null for null or "{}". Otherwise it deserializes into the given runtime type and
        /// swallows exceptions in the same way.
        /// </summary>
        public static object Deserialize(string data, System.Type type)
        {
            if (data == null || data == "{}") return null;

            object result = null;
            try
            {
                if (data != "{}")
                {
                    FullSerializer.fsData fsdata = FullSerializer.fsJsonParser.Parse((string)data);
                    var serializer = new FullSerializer.fsSerializer();
                    serializer.TryDeserialize(fsdata, type, ref result);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
