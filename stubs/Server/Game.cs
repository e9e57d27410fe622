// Stand-in for the game's servers: the game server (see Stand.cs; the protocol is the summary of the game's
// MW2.Managers.Multiplayer.MultiplayerManager). TCP on its own port; a message is two parts, each a 2-byte big-endian length
// and that many UTF-8 bytes: the function ("Name", or "Name,idx" with idx the channel of one of the client's local players)
// and its payload (JSON of the game's objects without nulls, or plain text). A client first sends Connect with its HTTP
// session token. Matching queues clients by group (or by matcher) until the players asked for are there, picks a map all of
// them asked for and seats them by the map's seats (bots on the rest); a room then goes through Ready, progress and Loaded (the
// start time, in server time), relays and logs each client's RPC packages, asks for state hashes (Sync) and answers a
// mismatch with SyncFail, announces a dropped member (PlayerDisconnected), lets a client come back (Reconnect: the packages
// it missed), tells the players left on one side that they won (Victory) once the others have reported their defeat or stayed
// away too long, and merges the members' EndGame reports into one result: the winners, the rating changes, the history item
// and its replay (the log), the chest a win gives. Custom rooms are in Rooms.cs. A client that names no maps (the tvOS hero
// chooser's rating match) takes any map.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MW2.Database;
using MW2.Database.Map;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.Replays;
using MW2.ServerApi;
using Newtonsoft.Json.Linq;
using HistoryItem = MW2.ServerApi.HistoryListTO.HistoryItem;
using Matching = MW2.Managers.Multiplayer.MultiplayerManager.Matching;
using Result = MW2.Managers.Multiplayer.MultiplayerManager.Matching.Result;

namespace Server {

    /// <summary>One connection of a game client.</summary>
    internal sealed class GameClient {

        public TcpClient tcp;
        public NetworkStream stream;
        public User user;
        public Room room;
        public bool spectator;
        /// <summary>The matching it waits for (queued), or null.</summary>
        public MultiplayerManager.MatchTO match;
        public bool ready;
        public bool loaded;
        public float progress;

    }

    /// <summary>A seat of a room: a player of a client (its channel there; an account's, or a local player's of that client without
    /// one), or a bot.</summary>
    internal sealed class Seat {

        public User user;
        public GameClient client;
        public int channel;
        public long guestId;
        public string guestName;
        public long botId;
        public string botName;
        public byte aiComplexity;
        public RaceInfo.PlayerColor color;
        public Team team;
        public int heroClientId = 1;
        public int heroLevel = 1;
        public int skinIndex;
        public int skinBuildingIndex;
        /// <summary>Custom rooms: the player invited to the seat, and whether the seat is ready.</summary>
        public long invitedUserId;
        public string invitedUsername;
        public bool isReady;
        /// <summary>The seat's own report of the end, the time it dropped, and whether it has left for good.</summary>
        public HistoryItem report;
        public DateTime droppedAt;
        public bool gone;
        public bool victorySent;

        public bool isBot => this.user == null && this.botId != 0;
        public bool isHuman => this.user != null || this.guestId != 0;
        public long id => (this.user != null ? this.user.id : (this.guestId != 0 ? this.guestId : this.botId));
        public string name => (this.user != null ? this.user.name : this.guestName ?? this.botName);

        /// <summary>Nobody sits here (nor is invited).</summary>
        public void Empty() {

            this.user = null;
            this.client = null;
            this.channel = 0;
            this.guestId = this.botId = this.invitedUserId = 0;
            this.guestName = this.botName = this.invitedUsername = null;
            this.isReady = false;

        }

    }

    internal enum RoomState { Lobby, Matched, Battle, Ended }

    internal sealed class Room {

        public long id;
        public RoomState state;
        public BattleType matcher;
        public int mapId;
        public Mode mode;
        public ModType winMode;
        public int conditions;
        public int playersCount;
        public List<Seat> seats = new List<Seat>();
        public readonly List<GameClient> spectators = new List<GameClient>();
        /// <summary>The RPC messages in the order they came (their first tick, their payload).</summary>
        public readonly List<(long tick, string msg)> log = new List<(long, string)>();
        /// <summary>The state hashes reported for a tick, by client.</summary>
        public readonly Dictionary<long, Dictionary<GameClient, int>> hashes = new Dictionary<long, Dictionary<GameClient, int>>();
        public long startTime;
        public long lastSync;
        /// <summary>Custom rooms: the player who made it (who changes its map and seats).</summary>
        public User host;

        public IEnumerable<GameClient> players => this.seats.Where(x => x.client != null).Select(x => x.client).Distinct();
        public IEnumerable<GameClient> clients => this.players.Concat(this.spectators);

    }

    public sealed partial class Stand {

        /// <summary>Milliseconds from everyone loaded to the battle's start; how far behind the battle's clock a Sync asks.</summary>
        private const long StartDelay = 1500;
        private const long SyncLag = 60;
        private const long TickMs = 1000 / 30;

        private TcpListener gameListener;
        private readonly List<GameClient> gameClients = new List<GameClient>();
        private readonly List<Room> rooms = new List<Room>();
        private long lastRoomId;
        private long lastBotId;
        private readonly Random matchRandom = new Random();

        private void StartGame() {

            this.gameListener = new TcpListener(IPAddress.Any, this.gamePort);
            this.gameListener.Start();
            StartThread("game", this.AcceptGame);
            StartThread("game clock", this.GameClock);

        }

        private void CloseGame() {

            this.gameListener.Stop();
            lock (this.sync) foreach (var client in this.gameClients.ToArray()) client.tcp.Close();

        }

        private void AcceptGame() {

            while (true) {

                TcpClient tcp;
                try {
                    tcp = this.gameListener.AcceptTcpClient();
                } catch (Exception) {
                    return;
                }
                tcp.NoDelay = true;
                var client = new GameClient { tcp = tcp, stream = tcp.GetStream() };
                lock (this.sync) this.gameClients.Add(client);
                StartThread("game client", () => this.ReadGame(client));

            }

        }

        private void ReadGame(GameClient client) {

            try {
                while (true) {
                    var func = ReadPart(client.stream);
                    var msg = ReadPart(client.stream);
                    if (func == null || msg == null) break;
                    var idx = 0;
                    var comma = func.IndexOf(',');
                    if (comma >= 0) {
                        idx = int.Parse(func.Substring(comma + 1), CultureInfo.InvariantCulture);
                        func = func.Substring(0, comma);
                    }
                    lock (this.sync) {
                        try {
                            this.ReceiveGame(client, func, idx, msg);
                        } catch (Exception e) when (e is NullReferenceException || e is FormatException || e is InvalidCastException) {
                            // A message without what its function needs is dropped.
                            Console.Error.WriteLine("server: game " + func + ": " + e.Message);
                        }
                    }
                }
            } catch (Exception) {
            }
            lock (this.sync) this.LeaveGame(client);
            client.tcp.Close();

        }

        private static string ReadPart(NetworkStream stream) {

            var head = new byte[2];
            if (ReadExactly(stream, head, 2) == false) return null;
            var length = (head[0] << 8) | head[1];
            var body = new byte[length];
            if (ReadExactly(stream, body, length) == false) return null;
            return Encoding.UTF8.GetString(body);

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

        /// <summary>Sends one message; one the client could not read (its read buffer is 4,096 bytes) is not sent, and logged.</summary>
        private void SendGame(GameClient client, string func, string msg, int idx = 0) {

            var head = Encoding.UTF8.GetBytes(idx > 0 ? func + "," + idx.ToString(CultureInfo.InvariantCulture) : func);
            var body = Encoding.UTF8.GetBytes(msg ?? string.Empty);
            var frame = new byte[4 + head.Length + body.Length];
            if (frame.Length >= 4096) {
                Console.Error.WriteLine("server: a game message of " + frame.Length + " bytes not sent: " + func);
                return;
            }
            frame[0] = (byte)(head.Length >> 8);
            frame[1] = (byte)head.Length;
            Buffer.BlockCopy(head, 0, frame, 2, head.Length);
            frame[2 + head.Length] = (byte)(body.Length >> 8);
            frame[3 + head.Length] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, frame, 4 + head.Length, body.Length);
            try {
                client.stream.Write(frame, 0, frame.Length);
            } catch (Exception) {
                client.tcp.Close();
            }

        }

        /// <summary>The game's JSON of an object, without its nulls.</summary>
        private static string Compact(object to) {

            var token = JToken.Parse(JSON.Serialize(to));
            foreach (var empty in ((JContainer)token).Descendants().OfType<JProperty>().Where(x => x.Value.Type == JTokenType.Null).ToList()) empty.Remove();
            return token.ToString(Newtonsoft.Json.Formatting.None);

        }

        private static long Now() {

            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        }

        private void ReceiveGame(GameClient client, string func, int idx, string msg) {

            if (client.user == null) {

                // The first message names the player by its session; an unknown one is refused (a non-empty answer).
                if (func != "Connect") return;
                this.sessions.TryGetValue(msg ?? string.Empty, out client.user);
                this.SendGame(client, "Connect", client.user == null ? ErrorCode.NOT_AUTHORIZED.ToString() : string.Empty);
                return;

            }

            var room = client.room;
            switch (func) {

                case "Ping":
                    this.SendGame(client, "Ping", Compact(new PingTO { ms = Now() }));
                    break;

                case "Match":
                    client.match = JSON.Deserialize<MultiplayerManager.MatchTO>(msg);
                    this.TryMatch(client);
                    break;

                case "Ready":
                    client.ready = true;
                    if (room.players.All(x => x.ready == true) == true) {
                        foreach (var other in room.players) this.SendGame(other, "Ready", Compact(this.RoomResult(room, other)));
                    }
                    break;

                case "Progress":
                    client.progress = float.Parse(msg, CultureInfo.InvariantCulture);
                    this.SendProgress(room);
                    break;

                case "Loaded":
                    client.loaded = true;
                    // A matched room, or a custom room whose players all got ready and went on to load.
                    if ((room.state == RoomState.Matched || room.state == RoomState.Lobby) && room.players.All(x => x.loaded == true) == true) {
                        room.state = RoomState.Battle;
                        room.startTime = Now() + StartDelay;
                        room.lastSync = Now();
                        var loaded = Compact(new MultiplayerManager.LoadedTO { startTime = room.startTime });
                        foreach (var other in room.clients) this.SendGame(other, "Loaded", loaded);
                    }
                    break;

                // The sender has its own packages already; the others and the spectators get them, and the log keeps them.
                case "RPC":
                    if (room == null || room.state != RoomState.Battle) break;
                    room.log.Add((FirstTick(msg), msg));
                    foreach (var other in room.clients.Where(x => x != client)) this.SendGame(other, "RPC", msg);
                    break;

                case "StateData":
                    this.StateData(room, client, JSON.Deserialize<MultiplayerManager.StateDataTO>(msg));
                    break;

                case "EndGame":
                    var seat = SeatOf(room, client, idx);
                    if (seat == null || room.state != RoomState.Battle) break;
                    seat.report = JSON.Deserialize<HistoryItem>(msg);
                    this.CheckLastSide(room);
                    this.TryFinish(room);
                    break;

                case "Reconnect":
                    this.Reconnect(client, JSON.Deserialize<ReconnectTO>(msg));
                    break;

                default:
                    this.ReceiveCustom(client, func, idx, msg);
                    break;

            }

        }

        /// <summary>The tick of a packed block's first package (after its count: the header's tick, little-endian).</summary>
        private static long FirstTick(string hex) {

            var bytes = Message.StringToByteArray(hex.Length >= 24 ? hex.Substring(0, 24) : hex);
            return (bytes.Length >= 12 ? BitConverter.ToInt64(bytes, 4) : 0L);

        }

        private static int PlayersOf(GameClient client) {

            return Math.Max(1, client.match.heroInfos != null ? client.match.heroInfos.Length : 0);

        }

        /// <summary>Queues the client's matching; when its queue holds the players asked for and they share a map, they get a room.</summary>
        private void TryMatch(GameClient client) {

            var key = QueueKey(client.match);
            var queue = this.gameClients.Where(x => x.match != null && x.room == null && QueueKey(x.match) == key).ToList();
            var needed = (client.match.playersCount > 0 ? client.match.playersCount : (client.match.matcher == (int)BattleType.Unranked2x2 ? 4 : 2));
            var taken = new List<GameClient>();
            foreach (var queued in queue) if (taken.Sum(PlayersOf) + PlayersOf(queued) <= needed) taken.Add(queued);

            var maps = (taken.Sum(PlayersOf) < needed ? new List<MapData>() : this.catalog.maps.Values
                .Where(m => m.seats.Count(x => x.botOnly == false) >= needed && taken.All(x => x.match.maps == null || x.match.maps.Length == 0 || x.match.maps.Contains(m.id))).ToList());
            if (maps.Count == 0) {

                var waiting = Compact(new Result { matcher = (BattleType)client.match.matcher, players = queue.Sum(PlayersOf) });
                foreach (var queued in queue) this.SendGame(queued, "MatchUpdate", waiting);
                return;

            }

            var map = maps[this.matchRandom.Next(maps.Count)];
            var room = this.NewRoom(map, client.match);
            var humans = taken.SelectMany(x => Enumerable.Range(0, PlayersOf(x)).Select(i => (x, i))).ToList();
            for (int i = 0, human = 0; i < room.seats.Count; ++i) {

                var seat = room.seats[i];
                if (map.seats[i].botOnly == false && human < humans.Count) {
                    var (player, index) = humans[human++];
                    var hero = (player.match.heroInfos != null && index < player.match.heroInfos.Length ? player.match.heroInfos[index] : null);
                    var user = (index == 0 ? player.user : this.FindUser(hero?.userId ?? 0));
                    if (user != null) this.Sit(seat, player, index + 1, user, hero); else this.SitGuest(seat, player, index + 1, hero?.userId ?? 0);
                } else {
                    this.SitBot(seat, (byte)AIComplexity.Normal);
                }

            }
            foreach (var player in taken) {
                player.match = null;
                player.room = room;
            }
            room.state = RoomState.Matched;
            foreach (var player in room.players) this.SendGame(player, "MatchComplete", Compact(this.RoomResult(room, player)));

        }

        private static string QueueKey(MultiplayerManager.MatchTO match) {

            // Arena games (their conditions set) meet only games with the same conditions.
            return (string.IsNullOrEmpty(match.group) == false ? "group " + match.group : "matcher " + match.matcher + " conditions " + match.conditions);

        }

        /// <summary>A room on a map: its seats (colour and team) empty; the mode and win rule asked for, as far as the map has them.</summary>
        private Room NewRoom(MapData map, MultiplayerManager.MatchTO match) {

            var room = new Room {
                id = ++this.lastRoomId,
                matcher = (BattleType)match.matcher,
                conditions = match.conditions,
                playersCount = match.playersCount,
            };
            this.SetMap(room, map, (Mode)match.mode, (ModType)match.winMode);
            this.rooms.Add(room);
            return room;

        }

        private void SetMap(Room room, MapData map, Mode mode, ModType winMode) {

            room.mapId = map.id;
            var modes = mode & map.modes;
            room.mode = ((modes & Mode.FFA) != 0 ? Mode.FFA : ((modes & Mode.COOP) != 0 ? Mode.COOP : map.modes));
            room.winMode = ((winMode & map.gameMode) != 0 ? winMode & map.gameMode : map.gameMode);
            var seats = map.seats.Select((x, i) => i < room.seats.Count ? room.seats[i] : new Seat()).ToList();
            for (int i = 0; i < seats.Count; ++i) {
                seats[i].color = map.seats[i].color;
                seats[i].team = map.seats[i].team;
            }
            room.seats = seats;

        }

        /// <summary>A player of a client in a seat, with the hero it brings (its level from the player's profile).</summary>
        private void Sit(Seat seat, GameClient client, int channel, User user, Matching.Parameters.HeroInfo hero) {

            seat.Empty();
            seat.user = user;
            seat.client = client;
            seat.channel = channel;
            seat.heroClientId = (hero != null && user.GetHero(hero.heroClientId) != null ? hero.heroClientId : user.heroClientId);
            seat.heroLevel = Math.Max(1, user.GetHero(seat.heroClientId)?.level ?? 1);
            seat.skinIndex = hero?.heroSkinIndex ?? 0;
            seat.skinBuildingIndex = hero?.heroSkinBuildingIndex ?? 0;

        }

        /// <summary>A local player of a client without an account of its own (its id from the client, else one of its channel).</summary>
        private void SitGuest(Seat seat, GameClient client, int channel, long id) {

            seat.Empty();
            seat.client = client;
            seat.channel = channel;
            seat.guestId = (id != 0 ? id : -channel);
            seat.guestName = client.user.name + " " + channel.ToString(CultureInfo.InvariantCulture);

        }

        private void SitBot(Seat seat, byte aiComplexity, string name = null, int heroClientId = 0, int heroLevel = 1, long id = 0) {

            seat.Empty();
            seat.channel = -1;
            seat.botId = (id < 0 ? id : -(++this.lastBotId));
            seat.botName = name ?? "Bot " + (-seat.botId);
            seat.aiComplexity = aiComplexity;
            seat.heroClientId = (heroClientId > 0 ? heroClientId : this.catalog.heroes.First());
            seat.heroLevel = heroLevel;
            seat.isReady = true;

        }

        /// <summary>The room as one client sees it: its own players with their channels, other people with none, bots with -1.</summary>
        private Result RoomResult(Room room, GameClient to) {

            return new Result {
                mapId = room.mapId,
                roomId = room.id,
                matcher = room.matcher,
                mode = room.mode,
                winMode = room.winMode,
                players = room.seats.Count,
                connectedPlayers = room.seats.Select(x => new Result.PlayerConnectionInfo {
                    user = (x.isHuman == false && x.isBot == false ? null : new Result.PlayerConnectionInfo.UserInfo {
                        id = x.id,
                        name = x.name,
                        avatarIndex = x.user?.avatarIndex ?? 0,
                        avatarBorderIndex = x.user?.avatarBorderIndex ?? 0,
                        messageChannelIdx = (x.isBot == true ? -1 : (x.client == to && to != null ? x.channel : 0)),
                        aiComplexity = x.aiComplexity,
                        hero = new ProfileResponseTO.HeroClientTO { clientId = x.heroClientId, level = x.heroLevel, skinIndex = x.skinIndex, skinBuildingIndex = x.skinBuildingIndex },
                    }),
                    info = new Result.PlayerConnectionInfo.PlayerInfo(x.color, x.team),
                    custom = new Result.PlayerConnectionInfo.CustomInfo { invitedUserId = x.invitedUserId, invitedUsername = x.invitedUsername, isReady = x.isReady },
                    isBot = x.isBot,
                }).ToArray(),
                spectators = room.spectators.Select(x => new Result.SpectatorConnectionInfo { id = x.user.id, name = x.user.name }).ToArray(),
            };

        }

        private void SendProgress(Room room) {

            var progress = Compact(new MultiplayerManager.ProgressTO {
                items = room.seats.Where(x => x.isHuman == true).Select(x => new MultiplayerManager.ProgressTO.Item { userId = x.id, value = x.client?.progress ?? 0f, connected = x.client != null }).ToArray(),
            });
            foreach (var client in room.clients) this.SendGame(client, "Progress", progress);

        }

        /// <summary>Each client's hash of a tick is kept; one that differs from another client's for the same tick is a desync, told to
        /// every client that reported that tick (they rewind to it).</summary>
        private void StateData(Room room, GameClient client, MultiplayerManager.StateDataTO to) {

            if (room == null || room.state != RoomState.Battle) return;
            if (room.hashes.TryGetValue(to.tick, out var reported) == false) room.hashes[to.tick] = reported = new Dictionary<GameClient, int>();
            reported[client] = to.hash;
            if (reported.Values.Distinct().Count() < 2) return;
            var fail = Compact(new MultiplayerManager.SyncFail { warnLevel = (int)MultiplayerManager.SyncFail.RestoreStateAction.RestoreLight, reconnectTick = to.tick });
            foreach (var other in reported.Keys.Where(x => x.room == room)) this.SendGame(other, "SyncFail", fail);

        }

        /// <summary>A client back after a lost connection takes its seats again and gets every package from the tick it asks.</summary>
        private void Reconnect(GameClient client, ReconnectTO to) {

            var room = this.rooms.FirstOrDefault(x => x.id == to.roomId && x.state == RoomState.Battle);
            var seats = (room != null ? room.seats.Where(x => x.user == client.user && x.gone == false).ToList() : new List<Seat>());
            if (seats.Count == 0) {
                this.SendGame(client, "Reconnect", Compact(new MultiplayerManager.RoomTO { error = ErrorCode.NOT_FOUND.ToString() }));
                return;
            }

            foreach (var seat in seats) seat.client = client;
            client.room = room;
            client.ready = client.loaded = true;
            client.progress = 1f;
            this.SendGame(client, "Reconnect", Compact(new MultiplayerManager.RoomTO { roomId = room.id.ToString(CultureInfo.InvariantCulture) }));
            foreach (var entry in room.log.Where(x => x.tick >= to.lastTick)) this.SendGame(client, "RPC", entry.msg);

        }

        /// <summary>A connection gone: out of its queue or room; a player of a battle is announced and may come back.</summary>
        private void LeaveGame(GameClient client) {

            this.gameClients.Remove(client);
            var room = client.room;
            if (room == null) return;
            client.room = null;
            if (room.spectators.Remove(client) == true) return;

            var seats = room.seats.Where(x => x.client == client).ToList();
            foreach (var seat in seats) {
                seat.client = null;
                seat.droppedAt = DateTime.UtcNow;
            }
            switch (room.state) {
                case RoomState.Battle:
                    foreach (var seat in seats.Where(x => x.report == null)) {
                        foreach (var other in room.clients) this.SendGame(other, "PlayerDisconnected", ((int)seat.color).ToString(CultureInfo.InvariantCulture));
                    }
                    break;
                case RoomState.Matched:
                    this.SendProgress(room);
                    this.rooms.Remove(room);
                    break;
                case RoomState.Lobby:
                    this.LeaveCustom(room, client, seats);
                    break;
            }

        }

        /// <summary>Each second: the running battles are asked for their state hashes, and players away too long have left.</summary>
        private void GameClock() {

            while (this.running == true) {

                Thread.Sleep(250);
                lock (this.sync) {
                    var now = Now();
                    foreach (var room in this.rooms.Where(x => x.state == RoomState.Battle).ToList()) {

                        if (now - room.lastSync >= 1000) {
                            room.lastSync = now;
                            var tick = (now - room.startTime) / TickMs - SyncLag;
                            if (tick > 0) foreach (var client in room.players) this.SendGame(client, "Sync", tick.ToString(CultureInfo.InvariantCulture));
                        }

                        var away = room.seats.Where(x => x.isHuman == true && x.client == null && x.report == null && x.gone == false
                            && (DateTime.UtcNow - x.droppedAt).TotalSeconds >= this.catalog.data.reconnectSeconds).ToList();
                        if (away.Count == 0) continue;
                        foreach (var seat in away) seat.gone = true;
                        this.CheckLastSide(room);
                        this.TryFinish(room);

                    }
                }

            }

        }

        /// <summary>Players who left (or reported their defeat) are out of the battle: when the ones still playing are all on one
        /// side (a team, or a player without one), they win.</summary>
        private void CheckLastSide(Room room) {

            var staying = room.seats.Where(x => x.isHuman == true && x.client != null && x.report == null && x.gone == false).ToList();
            var sides = room.seats.Where(x => x.isBot == true || x.isHuman == true && x.gone == false && (x.report == null || Won(x, x.report) == true))
                .Select(x => x.team == Team.None ? (object)x : x.team).Distinct().Count();
            if (sides != 1) return;
            foreach (var seat in staying.Where(x => x.victorySent == false)) {
                seat.victorySent = true;
                this.SendGame(seat.client, "Victory", string.Empty, seat.channel);
            }

        }

        /// <summary>A player's entry in a report (by its colour), and whether that report says it won.</summary>
        private static HistoryItem.Player Entry(Seat seat, HistoryItem report) {

            return report?.players?.FirstOrDefault(p => p.playerInfo != null && p.playerInfo.color == (byte)seat.color);

        }

        private static bool Won(Seat seat, HistoryItem report) {

            return Entry(seat, report)?.win == true;

        }

        /// <summary>Once every player has reported its end (or left), the reports are merged into the match's result.</summary>
        private void TryFinish(Room room) {

            if (room.seats.Any(x => x.isHuman == true && x.report == null && x.gone == false) == true) return;
            room.state = RoomState.Ended;
            this.rooms.Remove(room);

            var reports = room.seats.Where(x => x.report != null).Select(x => x.report).Distinct().ToList();
            bool Won(Seat seat) => (seat.isHuman == true ? Stand.Won(seat, seat.report) : reports.Any(r => Stand.Won(seat, r)));

            // Rating games: the winners take from the losers by the Elo rule (team ratings are their players' mean).
            var deltas = new Dictionary<Seat, int>();
            var winners = room.seats.Where(x => x.user != null && Won(x) == true).ToList();
            var losers = room.seats.Where(x => x.user != null && Won(x) == false).ToList();
            if (room.matcher == BattleType.Rating && winners.Count > 0 && losers.Count > 0) {
                var expected = 1.0 / (1.0 + Math.Pow(10.0, (losers.Average(x => x.user.rating) - winners.Average(x => x.user.rating)) / 400.0));
                var delta = (int)Math.Round(this.catalog.data.ratingK * (1.0 - expected));
                foreach (var seat in winners) deltas[seat] = delta;
                foreach (var seat in losers) deltas[seat] = -Math.Min(delta, seat.user.rating);
                foreach (var pair in deltas) {
                    pair.Key.user.rating += pair.Value;
                    pair.Key.user.bestRating = Math.Max(pair.Key.user.bestRating, pair.Key.user.rating);
                    ++pair.Key.user.games;
                }
                foreach (var seat in winners) ++seat.user.victories;
                foreach (var seat in losers) ++seat.user.defeats;
            }
            foreach (var seat in winners) ++seat.user.wins;

            var first = reports.FirstOrDefault() ?? new HistoryItem();
            var item = new HistoryItem {
                matchId = room.id,
                startBattleTime = (reports.Count > 0 ? reports.Min(x => x.startBattleTime) : room.startTime),
                endBattleTime = (reports.Count > 0 ? reports.Max(x => x.endBattleTime) : Now()),
                mapId = room.mapId,
                mode = (int)room.mode,
                winMode = (int)room.winMode,
                conditions = room.conditions,
                matcher = (int)room.matcher,
                clientVersion = room.seats.FirstOrDefault(x => x.report != null)?.user.client,
                storageType = ReplayStorageBase.StorageType.Server,
                players = room.seats.Select(seat => {
                    var entry = Entry(seat, seat.report) ?? reports.Select(r => Entry(seat, r)).FirstOrDefault(x => x != null);
                    deltas.TryGetValue(seat, out var delta);
                    return new HistoryItem.Player {
                        userInfo = (seat.user != null ? this.FillInfo(seat.user, new UserInfoSocialBaseTO()) : new UserInfoSocialBaseTO { userId = seat.id, name = seat.name }),
                        heroClientId = seat.heroClientId,
                        heroLevel = seat.heroLevel,
                        skinIndex = seat.skinIndex,
                        skinBuildingIndex = seat.skinBuildingIndex,
                        playerInfo = new Result.PlayerConnectionInfo.PlayerInfo(seat.color, seat.team),
                        medals = entry?.medals ?? new HistoryItem.Player.Medal[0],
                        experience = entry?.experience ?? 0,
                        values = entry?.values,
                        time = entry?.time ?? 0,
                        win = Won(seat),
                        score = delta,
                        scoreTotal = seat.user?.rating ?? 0,
                    };
                }).ToArray(),
            };
            this.history.Add((item, new GameHistoryTO { list = room.log.Select(x => Convert.ToBase64String(Message.StringToByteArray(x.msg))).ToArray() }));

            // Each client gets the result; a rating win also puts a chest into a free slot (or none: no slot was free).
            foreach (var client in room.players.ToList()) {
                var won = room.seats.Any(x => x.client == client && winners.Contains(x));
                var drop = (won == true && room.matcher != BattleType.Custom ? this.BattleDrop(client.user) : null);
                this.SendGame(client, "EndGame", Compact(new MultiplayerManager.EndGameResultTO { drop = drop, history = item }));
            }
            foreach (var client in room.clients.ToList()) {
                this.SendGame(client, "GameClose", string.Empty);
                client.room = null;
                client.ready = client.loaded = false;
            }

        }

        private Battle.BattleDropTO BattleDrop(User user) {

            var chest = this.catalog.data.battleChest;
            var free = Enumerable.Range(1, this.catalog.data.chests.capacity.slots).FirstOrDefault(x => user.slots.Any(s => s.slotId == x) == false);
            if (free > 0) user.slots.Add(new Slot { slotId = free, clientId = chest });
            return new Battle.BattleDropTO { slotChest = new ChestsTO.BaseTO { id = free, clientId = chest }, winChestDelta = 1 };

        }

    }

}
