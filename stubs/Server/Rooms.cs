// Stand-in for the game's servers: the game server's custom rooms (see Game.cs). A host makes a room (CustomCreate: it sits in the
// first seat) and changes it (CustomUpdate: the map, a player invited to a seat, who then gets a game request on the chat, a bot
// put in a seat, a seat emptied, two seats swapped); players join it (CustomJoin: the seat they were invited to, else a free one),
// pick their hero and get ready; a local player of a client takes a seat of its own (CustomJoinLocalPlayer). Every change goes to
// everyone in the room (RoomUpdate). When all are ready the players load the battle, which then runs as a matched one (Game.cs).
// Anyone may watch a room (Spectate) and invite a friend to watch (InviteSpectator: a chat notification).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.ServerApi;
using MW2.ServerApi.Chat;
using Matching = MW2.Managers.Multiplayer.MultiplayerManager.Matching;

namespace Server {

    public sealed partial class Stand {

        private void ReceiveCustom(GameClient client, string func, int idx, string msg) {

            var room = client.room;
            switch (func) {

                case "CustomCreate":
                    this.CustomCreate(client, JSON.Deserialize<MultiplayerManager.MatchTO>(msg));
                    break;

                case "CustomJoin":
                    var join = JSON.Deserialize<MultiplayerManager.MatchTO>(msg);
                    long.TryParse(join.group, NumberStyles.Integer, CultureInfo.InvariantCulture, out var roomId);
                    this.CustomJoin(client, this.rooms.FirstOrDefault(x => x.id == roomId && x.state == RoomState.Lobby), join.heroInfos?.FirstOrDefault());
                    break;

                // Back to the room the player was in (its seat kept since its connection went).
                case "RejoinRoom":
                    this.CustomJoin(client, this.rooms.FirstOrDefault(x => x.state == RoomState.Lobby && x.seats.Any(s => s.user == client.user && s.client == null)), null);
                    break;

                case "Spectate":
                    this.Spectate(client, long.Parse(msg, CultureInfo.InvariantCulture));
                    break;

                case "CustomUpdate":
                    if (room == null || room.state != RoomState.Lobby || room.host != client.user) break;
                    this.CustomUpdate(room, JSON.Deserialize<Matching.CustomUpdate>(msg));
                    this.SendRoom(room);
                    break;

                case "CustomUpdateHero":
                    var heroSeat = SeatOf(room, client, idx);
                    var heroId = int.Parse(msg, CultureInfo.InvariantCulture);
                    if (heroSeat == null || room.state != RoomState.Lobby || (heroSeat.user != null && heroSeat.user.GetHero(heroId) == null)) break;
                    heroSeat.heroClientId = heroId;
                    heroSeat.heroLevel = System.Math.Max(1, heroSeat.user?.GetHero(heroId)?.level ?? 1);
                    this.SendRoom(room);
                    break;

                case "CustomUpdateReady":
                    var readySeat = SeatOf(room, client, idx);
                    if (readySeat == null || room.state != RoomState.Lobby) break;
                    readySeat.isReady = (msg == "true");
                    this.SendRoom(room);
                    break;

                case "CustomJoinLocalPlayer":
                    this.JoinLocalPlayer(client, room, JSON.Deserialize<MultiplayerManager.LocalPlayerTO>(msg));
                    break;

                case "InviteSpectator":
                    var invited = this.FindUser(JSON.Deserialize<SpectatorInviteTO>(msg).userId);
                    if (room == null || invited == null) break;
                    this.chat.Notify(invited, new NotifySpectatorInviteTO { senderId = client.user.id, senderName = client.user.name, roomId = room.id });
                    break;

            }

        }

        /// <summary>A client's player by its channel; without one (the room keeps no channel for a client's first player), its first.</summary>
        private static Seat SeatOf(Room room, GameClient client, int idx) {

            var seats = (room != null ? room.seats.Where(x => x.client == client).OrderBy(x => x.channel).ToList() : new List<Seat>());
            return (idx > 0 ? seats.FirstOrDefault(x => x.channel == idx) : seats.FirstOrDefault());

        }

        /// <summary>A new room on the map asked for (else the first one for its players and mode), its host in the first seat.</summary>
        private void CustomCreate(GameClient client, MultiplayerManager.MatchTO to) {

            var count = (to.playersCount > 0 ? to.playersCount : 2);
            var map = (this.catalog.maps.TryGetValue(to.mapId, out var asked) == true ? asked : this.catalog.maps.Values
                .FirstOrDefault(x => x.multiplayer == true && x.seats.Count == count && (x.modes & (MW2.Database.Map.Mode)to.mode) != 0));
            if (map == null) {
                this.SendGame(client, "Room", Compact(new MultiplayerManager.RoomTO { error = ErrorCode.NOT_FOUND.ToString() }));
                return;
            }

            var room = this.NewRoom(map, to);
            room.host = client.user;
            this.Sit(room.seats[0], client, 1, client.user, to.heroInfos?.FirstOrDefault());
            client.room = room;
            this.SendGame(client, "Room", Compact(new MultiplayerManager.RoomTO { roomId = room.id.ToString(CultureInfo.InvariantCulture) }));
            this.SendRoom(room);

        }

        /// <summary>A player into a room: its own seat kept, the seat it was invited to, else a free one.</summary>
        private void CustomJoin(GameClient client, Room room, Matching.Parameters.HeroInfo hero) {

            var seat = room?.seats.FirstOrDefault(x => x.user == client.user && x.client == null)
                ?? room?.seats.FirstOrDefault(x => x.invitedUserId == client.user.id)
                ?? room?.seats.FirstOrDefault(x => x.isHuman == false && x.isBot == false && x.invitedUserId == 0);
            if (seat == null) {
                this.SendGame(client, "Room", Compact(new MultiplayerManager.RoomTO { error = ErrorCode.NOT_AVAILABLE.ToString() }));
                return;
            }

            if (seat.user == client.user) {
                seat.client = client;
            } else {
                this.Sit(seat, client, 1, client.user, hero);
            }
            client.room = room;
            this.SendGame(client, "Room", Compact(new MultiplayerManager.RoomTO { roomId = room.id.ToString(CultureInfo.InvariantCulture) }));
            this.SendRoom(room);

        }

        /// <summary>The host's changes, in the order the game's own room applies them: map, invite, drop, swap.</summary>
        private void CustomUpdate(Room room, Matching.CustomUpdate update) {

            if (update.map != null && this.catalog.maps.TryGetValue(update.map.mapId, out var map) == true) {
                this.SetMap(room, map, (MW2.Database.Map.Mode)update.map.mode, (MW2.Gameplay.Modules.Mods.ModType)update.map.winMode);
                foreach (var seat in room.seats.Where(x => x.isBot == false)) seat.isReady = false;
            }
            if (update.invite != null && update.invite.idx >= 0 && update.invite.idx < room.seats.Count) {
                var seat = room.seats[update.invite.idx];
                var invite = update.invite;
                if (invite.isBot == true) {
                    var bot = invite.userInfo ?? new Matching.Result.PlayerConnectionInfo.UserInfo();
                    this.SitBot(seat, bot.aiComplexity, bot.name ?? invite.invitedUsername, bot.hero?.clientId ?? 0, System.Math.Max(1, bot.hero?.level ?? 1), bot.id);
                } else {
                    var invited = this.FindUser(invite.invitedUserId);
                    seat.Empty();
                    seat.invitedUserId = invite.invitedUserId;
                    seat.invitedUsername = invite.invitedUsername ?? invited?.name;
                    if (invited != null) this.chat.Notify(invited, new NotifyGameRequestTO { senderId = room.host.id, senderName = room.host.name, roomId = room.id, matcher = (int)room.matcher });
                }
            }
            if (update.drop != null && update.drop.idx >= 0 && update.drop.idx < room.seats.Count) {
                var seat = room.seats[update.drop.idx];
                if (seat.client != null) seat.client.room = (room.seats.Any(x => x != seat && x.client == seat.client) ? room : null);
                seat.Empty();
            }
            if (update.swap != null) {
                var one = room.seats[update.swap.idx1];
                var other = room.seats[update.swap.idx2];
                room.seats[update.swap.idx1] = other;
                room.seats[update.swap.idx2] = one;
                (one.color, other.color) = (other.color, one.color);
                (one.team, other.team) = (other.team, one.team);
            }

        }

        /// <summary>A local player of a client in a free seat, on a channel of its own; answered with that channel and the id it sits under (or an error).</summary>
        private void JoinLocalPlayer(GameClient client, Room room, MultiplayerManager.LocalPlayerTO to) {

            var seat = (room != null && room.state == RoomState.Lobby && to.slot >= 0 && to.slot < room.seats.Count ? room.seats[to.slot] : null);
            if (seat == null || seat.isHuman == true || seat.isBot == true) {
                to.error = ErrorCode.NOT_AVAILABLE.ToString();
                this.SendGame(client, "CustomJoinLocalPlayer", Compact(to));
                return;
            }

            var channel = room.seats.Where(x => x.client == client).Max(x => x.channel) + 1;
            var user = this.FindUser(to.userId);
            if (user != null && room.seats.Any(x => x.user == user) == false) {
                this.Sit(seat, client, channel, user, null);
            } else {
                this.SitGuest(seat, client, channel, to.userId);
            }
            to.channelIdx = channel;
            to.userId = seat.id;
            this.SendGame(client, "CustomJoinLocalPlayer", Compact(to));
            this.SendRoom(room);

        }

        /// <summary>Watching a room: its state now, and for a running battle its start and the packages so far.</summary>
        private void Spectate(GameClient client, long roomId) {

            var room = this.rooms.FirstOrDefault(x => x.id == roomId && x.state != RoomState.Ended);
            if (room == null) {
                this.SendGame(client, "Room", Compact(new MultiplayerManager.RoomTO { error = ErrorCode.NOT_FOUND.ToString() }));
                return;
            }

            client.room = room;
            client.spectator = true;
            room.spectators.Add(client);
            this.SendGame(client, "Room", Compact(new MultiplayerManager.RoomTO { roomId = room.id.ToString(CultureInfo.InvariantCulture) }));
            this.SendRoom(room);
            if (room.state != RoomState.Battle) return;
            this.SendGame(client, "MatchComplete", Compact(this.RoomResult(room, client)));
            this.SendGame(client, "Loaded", Compact(new MultiplayerManager.LoadedTO { startTime = room.startTime }));
            foreach (var entry in room.log) this.SendGame(client, "RPC", entry.msg);

        }

        // Before joining or watching a room over the game server: whether it can be (it waits for players, or is running), and where.
        private void RegisterRoomCalls() {

            this.On<CustomGameCheckTO>("v/game/like", (user, to) => new GameCheckResponseTO {
                isLike = this.rooms.Any(x => x.id == to.roomId && x.state == RoomState.Lobby && x.seats.Any(s => s.invitedUserId == user.id || s.user == user || s.isHuman == false && s.isBot == false && s.invitedUserId == 0)),
                host = this.requestHost,
                port = this.gamePort,
            });
            this.On<CustomGameCheckTO>("v/game/find", (user, to) => new GameCheckResponseTO {
                isLike = this.rooms.Any(x => x.id == to.roomId && x.state != RoomState.Ended),
                host = this.requestHost,
                port = this.gamePort,
            });
            // An invitation turned down: its seat is free again.
            this.On<IdTO>("v/game/decline", (user, to) => {
                var room = this.rooms.FirstOrDefault(x => x.id == to.id) ?? throw new ApiError(ErrorCode.NOT_FOUND);
                foreach (var seat in room.seats.Where(x => x.invitedUserId == user.id)) seat.Empty();
                this.SendRoom(room);
                return new ModelTO();
            });

        }

        private void SendRoom(Room room) {

            foreach (var client in room.clients) this.SendGame(client, "RoomUpdate", Compact(this.RoomResult(room, client)));

        }

        /// <summary>A player gone from a room not yet playing keeps its seat (it may join again); an empty room goes.</summary>
        private void LeaveCustom(Room room, GameClient client, List<Seat> seats) {

            if (room.players.Any() == false) {
                this.rooms.Remove(room);
                return;
            }
            foreach (var seat in seats.Where(x => x.user == null)) seat.Empty();
            this.SendRoom(room);

        }

    }

}
