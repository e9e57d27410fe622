// Stand-in for the game's chat server (see Stand.cs): TCP, each frame a 4-byte big-endian length of what follows, a
// 2-byte big-endian type (MW2.ServerApi.Chat.Type) and the JSON of the game's chat object. A client first sends its
// id and name (type 1); the server answers the member list, then history (the messages it composed itself: members
// coming and going), member and state lists as asked, pushes state changes to whoever registered for them, and
// delivers notifications (kept for a player until read, answered or removed; sent when the player is connected).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MW2.Managers;
using MW2.ServerApi.Chat;
using ChatType = MW2.ServerApi.Chat.Type;

namespace Server {

    internal sealed class Chat {

        // The fields of every client message (auth, history, state, state list, notification answers).
        private sealed class Request {
            public long id;
            public string name;
            public int historyCount;
            public byte whereIs;
            public byte state;
            public List<long> senderIds;
        }

        private sealed class Member {
            public TcpClient client;
            public NetworkStream stream;
            public User user;
            public byte whereIs;
            public byte state;
            public HashSet<long> watching = new HashSet<long>();
        }

        private sealed class Notice {
            public User user;
            public NotifyTO to;
            public bool sent;
        }

        private const int HistorySize = 100;
        private const byte Offline = 3;

        private readonly Stand stand;
        private readonly TcpListener listener;
        private readonly List<Member> members = new List<Member>();
        private readonly List<ChatMsg> history = new List<ChatMsg>();
        private readonly List<Notice> notices = new List<Notice>();
        private long lastNoticeId;

        public Chat(Stand stand, int port) {

            this.stand = stand;
            this.listener = new TcpListener(IPAddress.Any, port);
            this.listener.Start();
            Stand.StartThread("chat", this.Accept);

        }

        public void Close() {

            this.listener.Stop();
            lock (this.stand.sync) foreach (var member in this.members.ToArray()) member.client.Close();

        }

        private void Accept() {

            while (true) {

                TcpClient client;
                try {
                    client = this.listener.AcceptTcpClient();
                } catch (Exception) {
                    return;
                }
                var member = new Member { client = client, stream = client.GetStream() };
                Stand.StartThread("chat client", () => this.Read(member));

            }

        }

        private void Read(Member member) {

            try {
                var head = new byte[4];
                while (ReadExactly(member.stream, head, 4) == true) {
                    var length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                    if (length < 2) break;
                    var body = new byte[length];
                    if (ReadExactly(member.stream, body, length) == false) break;
                    var request = JSON.Deserialize<Request>(Encoding.UTF8.GetString(body, 2, length - 2)) ?? new Request();
                    lock (this.stand.sync) this.Receive(member, (byte)body[1], request);
                }
            } catch (Exception) {
            }
            lock (this.stand.sync) this.Leave(member);
            member.client.Close();

        }

        private void Receive(Member member, byte type, Request request) {

            if (member.user == null) {

                // The first frame (type 1) names the player.
                member.user = (type == AuthTO.version ? this.stand.FindUser(request.id) : null);
                if (member.user == null) {
                    member.client.Close();
                    return;
                }
                this.members.Add(member);
                this.Send(member, new ChatMemberList { list = this.members.Select(x => new ChatMemberList.Item { senderId = x.user.id, sender = x.user.name, whereIs = x.whereIs, state = x.state }).ToList() });
                this.Announce(member, true);
                this.PushState(member);
                foreach (var notice in this.notices.Where(x => x.user == member.user && x.sent == false)) {
                    notice.sent = true;
                    this.Send(member, notice.to);
                }
                return;

            }

            switch ((ChatType)type) {

                case ChatType.GetHistory:
                    this.Send(member, new ChatHistory { list = this.history.Skip(Math.Max(0, this.history.Count - request.historyCount)).ToList() });
                    break;

                case ChatType.SetState:
                    member.whereIs = request.whereIs;
                    member.state = request.state;
                    this.PushState(member);
                    break;

                // A null list drops every registration.
                case ChatType.RegisterOnStateList:
                    member.watching = new HashSet<long>(request.senderIds ?? new List<long>());
                    this.Send(member, new ChatOnStateList { list = member.watching.Select(id => this.State(id)).ToList() });
                    break;

                case ChatType.DoNotifyRead:
                    break;

                case ChatType.DoNotifyAccept:
                case ChatType.DoNotifyRemove:
                    this.notices.RemoveAll(x => x.user == member.user && x.to.id == request.id);
                    break;

                // A friend request declined: the request is withdrawn and its sender told.
                case ChatType.DoNotifyDecline:
                    var declined = this.notices.FirstOrDefault(x => x.user == member.user && x.to.id == request.id);
                    if (declined == null) break;
                    this.notices.Remove(declined);
                    if (declined.to is NotifyFriendRequestTO friendRequest && this.stand.Unfriend(friendRequest.senderId, member.user.id) == true) {
                        this.Notify(this.stand.FindUser(friendRequest.senderId), new NotifyFriendDeclineTO { senderId = member.user.id, senderName = member.user.name });
                    }
                    break;

            }

        }

        /// <summary>Gives the player a notification (a new positive id), at once when connected.</summary>
        public void Notify(User user, NotifyTO to) {

            to.id = ++this.lastNoticeId;
            var notice = new Notice { user = user, to = to };
            this.notices.Add(notice);
            var member = this.members.FirstOrDefault(x => x.user == user);
            if (member != null) {
                notice.sent = true;
                this.Send(member, to);
            }

        }

        private void Leave(Member member) {

            if (this.members.Remove(member) == false) return;
            member.state = Offline;
            if (this.members.Any(x => x.user == member.user) == false) this.PushState(member);
            this.Announce(member, false);

        }

        // Members coming and going: told to the others, and kept as system messages of the history.
        private void Announce(Member member, bool added) {

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            foreach (var other in this.members.Where(x => x != member)) {
                this.Send(other, new ChatMember { ts = now, senderId = member.user.id, sender = member.user.name, added = added, whereIs = member.whereIs, state = member.state, count = this.members.Count });
            }
            this.history.Add(new ChatMsg { messageType = (byte)ChatMessageType.System, ts = now, senderId = member.user.id, sender = member.user.name, msg = member.user.name + (added == true ? " joined" : " left") });
            if (this.history.Count > HistorySize) this.history.RemoveAt(0);

        }

        private ChatOnStateList.Item State(long userId) {

            var member = this.members.LastOrDefault(x => x.user.id == userId);
            return new ChatOnStateList.Item { senderId = userId, sender = member?.user.name, whereIs = member?.whereIs ?? 0, state = member?.state ?? Offline };

        }

        private void PushState(Member member) {

            var item = new ChatOnStateList.Item { senderId = member.user.id, sender = member.user.name, whereIs = member.whereIs, state = member.state };
            foreach (var other in this.members.Where(x => x != member && x.watching.Contains(member.user.id))) {
                this.Send(other, new ChatOnStateList { list = new List<ChatOnStateList.Item> { item } });
            }

        }

        private void Send(Member member, ChatTO to) {

            var data = Encoding.UTF8.GetBytes(JSON.Serialize<object>(to));
            var frame = new byte[6 + data.Length];
            var length = data.Length + 2;
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            frame[5] = (byte)to.GetTypeTO();
            Buffer.BlockCopy(data, 0, frame, 6, data.Length);
            try {
                member.stream.Write(frame, 0, frame.Length);
            } catch (Exception) {
                member.client.Close();
            }

        }

        private static bool ReadExactly(NetworkStream stream, byte[] buffer, int count) {

            var read = 0;
            while (read < count) {
                var n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;

        }

    }

}
