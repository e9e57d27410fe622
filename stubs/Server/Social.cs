// Stand-in for the game's servers: friends and user search, league boards and the arena, news, tasks, the campaign's
// seasons and results, the server's replays and the game server's choice (see Stand.cs). A friend request is one player's add: the other one
// gets a friend-request notification on the chat, and becomes a friend by adding back (the game's accept), which
// notifies the first one; a remove ends the friendship both ways.
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.ServerApi;
using MW2.ServerApi.Chat;

namespace Server {

    public sealed partial class Stand {

        /// <summary>Matches kept for replays, with their recorded packages (filled by the game server).</summary>
        private readonly List<(HistoryListTO.HistoryItem item, GameHistoryTO game)> history = new List<(HistoryListTO.HistoryItem, GameHistoryTO)>();

        /// <summary>Who added whom (from, to).</summary>
        private readonly HashSet<(long, long)> friendAdds = new HashSet<(long, long)>();

        /// <summary>Withdraws one player's add of another; false when there was none.</summary>
        internal bool Unfriend(long from, long to) {

            return this.friendAdds.Remove((from, to));

        }

        private FriendListTO.FriendItem FriendItem(User user, User other) {

            var connection = (this.friendAdds.Contains((user.id, other.id)) ? FriendConnection.AtoB : FriendConnection.None)
                | (this.friendAdds.Contains((other.id, user.id)) ? FriendConnection.BtoA : FriendConnection.None);
            return this.FillInfo(other, new FriendListTO.FriendItem {
                canBeInvited = (connection == FriendConnection.Both),
                listType = (byte)FriendsListType.Common,
                connectionType = (byte)connection,
            });

        }

        /// <summary>The users of a league, best rating first (then the oldest account).</summary>
        internal List<User> Board(int leagueIndex) {

            return this.users.Where(x => this.catalog.LeagueIndex(x.rating) == leagueIndex).OrderByDescending(x => x.rating).ThenBy(x => x.id).ToList();

        }

        private BoardTO.UserScore Score(User user, int position) {

            return this.FillInfo(user, new BoardTO.UserScore { position = position, score = user.rating, games = user.games, wins = user.victories, defeats = user.defeats });

        }

        private List<ProfileResponseTO.TaskTO> Tasks(User user) {

            return this.catalog.data.tasks.Select(x => new ProfileResponseTO.TaskTO {
                clientId = x.clientId, inOneSession = x.inOneSession, isDaily = x.isDaily, isOnce = x.isOnce, awardGold = x.awardGold,
                needCount = x.needCount, minExperience = x.minExperience, heroClientIds = x.heroClientIds, locked = x.locked,
                currentCount = (user.tasks.TryGetValue(x.clientId, out var count) ? count : 0),
            }).ToList();

        }

        /// <summary>A season's stars: the best stars of its maps.</summary>
        private int SeasonStars(User user, Data.Season season) {

            return user.campaign.Where(x => season.mapIds.Any(r => x.Key >= r[0] && x.Key <= r[r.Length - 1])).Sum(x => x.Value);

        }

        private IEnumerable<CampaignSeasonDataTO.ChestTO> EarnedCampaignChests(User user, int seasonId) {

            var season = this.catalog.data.seasons.FirstOrDefault(x => x.id == seasonId);
            if (season == null) return new CampaignSeasonDataTO.ChestTO[0];
            var stars = this.SeasonStars(user, season);
            return season.chests.Where(x => x.stars <= stars && user.campaignChestsOpened.Contains((seasonId, x.id)) == false);

        }

        /// <summary>The profile's game data: the campaign's best stars and the season chests earned and not yet opened.</summary>
        private ClientDataTO ClientData(User user) {

            return new ClientDataTO {
                campaign = new ClientDataTO.CampaignTO {
                    items = user.campaign.Select(x => new ClientDataTO.CampaignTO.ItemTO { mapIds = new[] { x.Key }, stars = x.Value }).ToArray(),
                    seasons = this.catalog.data.seasons.Select(x => new ClientDataTO.CampaignTO.SeasonTO {
                        id = x.id,
                        stars = this.SeasonStars(user, x),
                        chests = this.EarnedCampaignChests(user, x.id).Select(c => new ClientDataTO.CampaignTO.ChestTO { id = c.id, clientId = c.clientId }).ToArray(),
                    }).ToArray(),
                },
            };

        }

        /// <summary>A campaign map won with that many stars (its AI level): the stars above the map's best are paid in gold.</summary>
        private void CampaignGame(User user, CampaignGameTO game) {

            if (this.catalog.campaignMaps.TryGetValue(game.game, out var max) == false || game.stars < 0 || game.stars > max) throw new ApiError(ErrorCode.VALIDATION);
            user.campaign.TryGetValue(game.game, out var best);
            if (game.stars <= best) return;
            user.gold += (game.stars - best) * this.catalog.data.campaignGoldPerStar;
            user.campaign[game.game] = game.stars;

        }

        private void RegisterSocialCalls() {

            // The friends: both added each other (the game takes every player listed as a friend; a request is its notification).
            this.On<ModelTO>("v/friend/getAll", (user, to) => new FriendListTO {
                list = this.users.Where(x => x != user && this.friendAdds.Contains((user.id, x.id)) && this.friendAdds.Contains((x.id, user.id))).Select(x => this.FriendItem(user, x)).ToList(),
            });
            this.On<IdTO>("v/friend/add", (user, to) => {
                var other = this.FindUser(to.id);
                if (other == null || other == user) throw new ApiError(ErrorCode.NOT_FOUND);
                if (this.friendAdds.Add((user.id, other.id)) == false) throw new ApiError(ErrorCode.ALREADY_HAVE);
                if (this.friendAdds.Contains((other.id, user.id)) == true) {
                    this.chat.Notify(other, new NotifyFriendAcceptTO { senderId = user.id, senderName = user.name });
                } else {
                    this.chat.Notify(other, new NotifyFriendRequestTO { senderId = user.id, senderName = user.name });
                }
                return new ModelTO();
            });
            this.On<IdTO>("v/friend/remove", (user, to) => {
                var removed = this.friendAdds.Remove((user.id, to.id)) | this.friendAdds.Remove((to.id, user.id));
                if (removed == false) throw new ApiError(ErrorCode.NOT_FOUND);
                return new ModelTO();
            });
            this.On<SearchUsersTO>("v/friend/search", (user, to) => {
                var search = (to.search ?? string.Empty).Trim();
                return new SearchUsersResponseTO {
                    profiles = this.users.Where(x => x != user && search.Length > 0 && x.name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).Select(x => this.FriendItem(user, x)).ToArray(),
                };
            });

            // The top of the league's board, and the part around the asked user when lower.
            this.On<LeaderboardRequestTO>("v/board/get", (user, to) => {
                var board = this.Board(to.leagueId);
                var size = this.catalog.data.boardSize;
                var mine = board.FindIndex(x => x.id == to.userId);
                return new BoardTO {
                    list = board.Take(size).Select((x, i) => this.Score(x, i + 1)).ToList(),
                    myList = (mine >= size ? board.Skip(Math.Max(size, mine - 2)).Take(5).Select((x, i) => this.Score(x, Math.Max(size, mine - 2) + i + 1)).ToList() : new List<BoardTO.UserScore>()),
                };
            });
            // The arena of the current period (the catalog's hours long): its condition (the game's conditions in turn), when it
            // ends, and the player's league board.
            this.On<ModelTO>("v/arena/get", (user, to) => {
                var period = TimeSpan.FromHours(this.catalog.data.arena.hours).Ticks;
                var index = DateTime.UtcNow.Ticks / period;
                var conditions = this.catalog.arenaConditions;
                var board = this.Board(this.catalog.LeagueIndex(user.rating));
                return new ArenaTO {
                    conditions = (conditions.Count > 0 ? conditions[(int)(index % conditions.Count)] : 0),
                    finishTs = new DateTimeOffset((index + 1) * period, TimeSpan.Zero).ToUnixTimeMilliseconds(),
                    board = new BoardTO {
                        list = board.Take(this.catalog.data.boardSize).Select((x, i) => this.Score(x, i + 1)).ToList(),
                        myList = new List<BoardTO.UserScore>(),
                    },
                };
            });

            this.On<ModelTO>("v/news/get", (user, to) => new NewsResponseTO { items = this.catalog.data.news });
            this.On<TaskEventTO>("v/task/event", (user, to) => {
                var task = this.catalog.data.tasks.FirstOrDefault(x => x.clientId == to.id) ?? throw new ApiError(ErrorCode.NOT_FOUND);
                user.tasks.TryGetValue(task.clientId, out var count);
                var result = new TaskEventResponseTO();
                if (count < task.needCount && to.weight > 0) {
                    user.tasks[task.clientId] = count = Math.Min(task.needCount, count + to.weight);
                    if (count >= task.needCount) {
                        result.complete = true;
                        result.gold = task.awardGold;
                        user.gold += task.awardGold;
                    }
                }
                return result;
            });

            this.On<ModelTO>("v/campaign/seasons", (user, to) => new CampaignSeasonDataTO {
                seasons = this.catalog.data.seasons.Select(x => new CampaignSeasonDataTO.SeasonTO { id = x.id, stars = x.stars, chests = x.chests }).ToArray(),
            });
            this.On<CampaignGameTO>("v/campaign/game", (user, to) => {
                this.CampaignGame(user, to);
                return new CampaignResponseTO { gold = user.gold, gems = user.gems };
            });
            this.On<CampaignGamesTO>("v/campaign/games", (user, to) => {
                foreach (var game in to.items) this.CampaignGame(user, game);
                return new CampaignResponseTO { gold = user.gold, gems = user.gems };
            });

            // The server's replays: the matches the game server kept (a player's own, or the best: the longest ones).
            this.On<IdTO>("v/history/get", (user, to) => new HistoryListTO { list = this.history.Where(x => x.item.players.Any(p => p.userInfo?.userId == to.id)).Select(x => x.item).ToList() });
            this.On<ModelTO>("v/history/getBest", (user, to) => new HistoryListTO { list = this.history.Select(x => x.item).OrderByDescending(x => x.GetTime()).Take(this.catalog.data.boardSize).ToList() });
            this.On<IdTO>("v/history/game", (user, to) => this.history.FirstOrDefault(x => x.item.matchId == to.id).game ?? throw new ApiError(ErrorCode.NOT_FOUND));

            // Skirmish and rating games: the game server is this one's (its host and port given at login).
            this.On<ChooseGameServerTO>("v/game/choose", (user, to) => new ChooseGameServerResponseTO { port = this.gamePort });

        }

    }

}
