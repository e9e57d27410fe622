// Stand-in for the game's servers: accounts, sessions and profiles (see Stand.cs). A guest account is made on its
// first auth from a device id, an e-mail account on its first auth with that e-mail (later auths compare the password
// hash the client sends); every auth opens a new session token.
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.ServerApi;
using MW2.ServerApi.Gifts;

namespace Server {

    /// <summary>
    /// Keeps every account and session in memory lists, so all of them are lost when the process
    /// ends. Auth looks an account up by guid, or by e-mail compared without case, and calls
    /// NewUser when none matches. It then records the platform and client version and maps a new
    /// token to the user in sessions. NewUser takes the next id from lastUserId and seeds
    /// currencies, rating, slots and one hero per catalog hero (full charges) from the catalog's
    /// start data. Profile reads all chest timers against one UTC moment, and FillInfo adds league
    /// index and board place. Deleting a profile removes the user, its tokens and its friend
    /// entries.
    /// </summary>
    internal sealed class Hero {

        public int clientId;
        public int level;
        public int[] cards = new int[4];
        public int souls;
        public int skinIndex;
        public int skinBuildingIndex;
        public int charges;

    }

    internal sealed class Slot {

        public int slotId;
        public int clientId;
        public bool started;
        public DateTime readyAt;

    }

    internal sealed class User {

        public long id;
        public string guid;
        public string email;
        public string password;
        public string platform;
        /// <summary>The client's version at its last login.</summary>
        public string client;
        public string name;
        public bool nameIsDefault = true;
        public int avatarIndex = 1;
        public int avatarBorderIndex = 1;
        public int gold;
        public int gems;
        public int exp;
        public int rating;
        public int bestRating;
        /// <summary>Rating games played, won and lost (the league board's columns).</summary>
        public int games;
        public int victories;
        public int defeats;
        public long createTs;
        public int heroClientId;
        public readonly List<Hero> heroes = new List<Hero>();
        public readonly List<Slot> slots = new List<Slot>();
        public readonly Dictionary<int, int> campaign = new Dictionary<int, int>();
        public readonly HashSet<(int, int)> campaignChestsOpened = new HashSet<(int, int)>();
        public readonly Dictionary<int, int> tasks = new Dictionary<int, int>();
        public readonly List<CargoTO> cargoes = new List<CargoTO>();
        public readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public readonly Dictionary<long, int> fairSteps = new Dictionary<long, int>();
        /// <summary>Activated offers (client id, the hero chosen).</summary>
        public readonly Dictionary<int, int> offers = new Dictionary<int, int>();
        public readonly Dictionary<int, string> socials = new Dictionary<int, string>();
        public int freeChests;
        public DateTime freeChestAt;
        public int wins;
        public DateTime rouletteDay;
        public int rouletteSpins;

        public int FairStep(long id) {

            return (this.fairSteps.TryGetValue(id, out var step) ? step : 0);

        }

        public Hero GetHero(int clientId) {

            return this.heroes.FirstOrDefault(x => x.clientId == clientId);

        }

    }

    public sealed partial class Stand {

        private readonly List<User> users = new List<User>();
        private readonly Dictionary<string, User> sessions = new Dictionary<string, User>();
        private long lastUserId;

        internal User FindUser(long id) {

            return this.users.FirstOrDefault(x => x.id == id);

        }

        private AuthResponseTO Auth(AuthTO to) {

            User user;
            var isNew = false;
            switch ((AuthTO.AuthType)to.authType) {

                case AuthTO.AuthType.GUEST:
                    // Guest accounts exist only where the catalog allows them; elsewhere the player logs in by e-mail.
                    if (string.IsNullOrEmpty(to.guid) == true || this.catalog.data.guestPlatforms.Contains(to.platform) == false) throw new ApiError(ErrorCode.WRONG_AUTH);
                    user = this.users.FirstOrDefault(x => x.email == null && x.guid == to.guid);
                    break;

                case AuthTO.AuthType.EMAIL:
                    if (string.IsNullOrEmpty(to.email) == true || string.IsNullOrEmpty(to.password) == true) throw new ApiError(ErrorCode.VALIDATION);
                    user = this.users.FirstOrDefault(x => string.Equals(x.email, to.email, StringComparison.OrdinalIgnoreCase));
                    if (user != null && user.password != to.password) throw new ApiError(ErrorCode.WRONG_AUTH);
                    break;

                default:
                    throw new ApiError(ErrorCode.NOT_IMPLEMENTED);

            }

            if (user == null) {

                user = this.NewUser(to);
                isNew = true;

            }
            user.platform = to.platform;
        user.client = to.client;

            var token = Guid.NewGuid().ToString("N");
            this.sessions[token] = user;
            // No httpHost: later calls go on to this host. Chat and game servers are on this host too (their hosts are left
            // empty, so the client uses the one it reached), each on its own port.
            return new AuthResponseTO {
                userId = user.id,
                token = token,
                accessId = user.id.ToString(),
                isNew = isNew,
                chatPort = this.chatPort,
                gamePort = this.gamePort,
            };

        }

        private User NewUser(AuthTO to) {

            var start = this.catalog.data.start;
            var user = new User {
                id = ++this.lastUserId,
                guid = (to.authType == (byte)AuthTO.AuthType.GUEST ? to.guid : null),
                email = (to.authType == (byte)AuthTO.AuthType.EMAIL ? to.email : null),
                password = (to.authType == (byte)AuthTO.AuthType.EMAIL ? to.password : null),
                gold = start.gold,
                gems = start.gems,
                rating = start.rating,
                bestRating = start.rating,
                heroClientId = start.heroClientId,
                createTs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            user.name = string.Format(this.catalog.data.defaultName, user.id);
            foreach (var clientId in this.catalog.heroes) {

                var hero = new Hero { clientId = clientId, charges = this.catalog.data.chargesMax };
                var given = start.heroes.FirstOrDefault(x => x.clientId == clientId);
                if (given != null) {
                    hero.level = given.level;
                    hero.souls = given.souls;
                    if (given.cards != null) hero.cards = given.cards.ToArray();
                }
                user.heroes.Add(hero);

            }
            foreach (var slot in start.slots) user.slots.Add(new Slot { slotId = slot.slotId, clientId = slot.clientId });
            this.users.Add(user);
            return user;

        }

        private ProfileResponseTO Profile(User user) {

            var now = DateTime.UtcNow;
            var profile = new ProfileResponseTO {
                tasks = this.Tasks(user),
                nameIsDefault = user.nameIsDefault,
                createTs = user.createTs,
                testVariant = this.catalog.data.testVariant,
                platform = user.platform,
                socials = this.Socials(user),
                gold = user.gold,
                gems = user.gems,
                chests = new ChestsTO {
                    free = this.FreeChest(user),
                    wins = this.WinsChest(user),
                    slotsMax = this.catalog.data.chests.capacity.slots,
                    slots = user.slots.Select(x => new ChestsTO.SlotTO {
                        id = x.slotId,
                        slotId = x.slotId,
                        clientId = x.clientId,
                        started = (x.started == true && x.readyAt > now),
                        ready = (x.started == true && x.readyAt <= now),
                        sec = (x.started == true ? Math.Max(0, (int)Math.Ceiling((x.readyAt - now).TotalSeconds)) : 0),
                        secMax = this.ChestSeconds(x.clientId),
                    }).ToArray(),
                },
                cargoes = user.cargoes.ToList(),
                heroClientId = user.heroClientId,
                heroes = user.heroes.Select(x => this.HeroTO(x)).ToList(),
                stat = new ProfileResponseTO.StatisticTO(),
                offers = new OffersTO {
                    items = this.catalog.data.offers.Select(x => new OffersTO.OfferTO {
                        clientId = x.clientId, sec = x.sec, activated = user.offers.ContainsKey(x.clientId), heroId = (user.offers.TryGetValue(x.clientId, out var hero) ? hero : 0),
                    }).ToArray(),
                },
                things = new ThingsTO { things = new ThingTO[0], slots = new ThingSlotTO[0] },
                data = this.ClientData(user),
                // The energy a match needs: the current hero's charges (what a recharge fills).
                energy = user.heroes.Where(x => x.clientId == user.heroClientId).Select(x => x.charges).FirstOrDefault(),
                energyMax = this.catalog.data.chargesMax,
            };
            this.FillInfo(user, profile);
            return profile;

        }

        private ProfileSocialsTO Socials(User user) {

            return new ProfileSocialsTO { items = user.socials.Select(x => new ProfileSocialsItemTO { networkId = x.Key, account = x.Value }).ToList() };

        }

        private ProfileResponseTO.HeroClientTO HeroTO(Hero hero) {

            return new ProfileResponseTO.HeroClientTO {
                clientId = hero.clientId,
                level = hero.level,
                skinIndex = hero.skinIndex,
                skinBuildingIndex = hero.skinBuildingIndex,
                stat = new ProfileResponseTO.StatisticTO(),
                cards = hero.cards.ToArray(),
                charges = this.Charges(hero),
                souls = hero.souls,
            };

        }

        /// <summary>A hero's charges: the time to refill the missing ones (chargeSeconds each, none past the full count) and that of all.</summary>
        private ProfileResponseTO.ChargesTO Charges(Hero hero) {

            var max = this.catalog.data.chargesMax;
            return new ProfileResponseTO.ChargesTO {
                count = hero.charges, countMax = max,
                sec = Math.Max(0, max - hero.charges) * this.catalog.data.chargeSeconds, secMax = max * this.catalog.data.chargeSeconds,
            };

        }

        /// <summary>The public part of a profile: name, avatar, experience and league.</summary>
        internal T FillInfo<T>(User user, T to) where T : UserInfoSocialBaseTO {

            to.userId = user.id;
            to.name = user.name;
            to.exp = user.exp;
            to.avatarIndex = user.avatarIndex;
            to.avatarBorderIndex = user.avatarBorderIndex;
            to.leagueIndex = this.catalog.LeagueIndex(user.rating);
            to.leagueRating = user.rating;
            to.leaguePlace = this.Board(to.leagueIndex).FindIndex(x => x == user) + 1;
            to.bestLeagueIndex = this.catalog.LeagueIndex(user.bestRating);
            to.bestLeagueRating = user.bestRating;
            return to;

        }

        private void RegisterProfileCalls() {

            this.On<ModelTO>("v/profile/get", (user, to) => this.Profile(user));
            this.On<IdTO>("v/profile/byId", (user, to) => {
                var other = this.FindUser(to.id) ?? throw new ApiError(ErrorCode.NOT_FOUND);
                return this.FillInfo(other, new UserProfileResponseTO {
                    platform = other.platform,
                    heroClientId = other.heroClientId,
                    heroes = other.heroes.Select(x => this.HeroTO(x)).ToList(),
                    stat = new ProfileResponseTO.StatisticTO(),
                    things = new ThingsTO { things = new ThingTO[0], slots = new ThingSlotTO[0] },
                    socials = this.Socials(other),
                });
            });
            this.On<ProfileNameTO>("v/profile/saveName", (user, to) => {
                var name = (to.name ?? string.Empty).Trim();
                if (name.Length == 0) throw new ApiError(ErrorCode.VALIDATION);
                user.name = name;
                user.nameIsDefault = false;
                return new ProfileNameResponseTO { name = user.name };
            });
            this.On<SaveAvatarTO>("v/profile/saveAvatar", (user, to) => {
                user.avatarIndex = to.avatarIndex;
                return new SaveAvatarResponseTO { avatarIndex = user.avatarIndex };
            });
            this.On<SaveAvatarBorderTO>("v/profile/saveAvatarBorder", (user, to) => {
                user.avatarBorderIndex = to.avatarBorderIndex;
                return new SaveAvatarBorderResponseTO { avatarBorderIndex = user.avatarBorderIndex };
            });
            this.On<ProfileSocialsAddItemTO>("v/profile/addSocial", (user, to) => {
                user.socials[to.networkId] = to.account;
                return new ProfileSocialsResponseTO();
            });
            this.On<ProfileSocialsRemoveItemTO>("v/profile/removeSocial", (user, to) => {
                if (user.socials.Remove(to.networkId) == false) throw new ApiError(ErrorCode.NOT_FOUND);
                return new ProfileSocialsResponseTO();
            });
            // The account goes with its sessions and friendships.
            this.On<ModelTO>("v/profile/delete", (user, to) => {
                this.users.Remove(user);
                foreach (var token in this.sessions.Where(x => x.Value == user).Select(x => x.Key).ToList()) this.sessions.Remove(token);
                this.friendAdds.RemoveWhere(x => x.Item1 == user.id || x.Item2 == user.id);
                return new ModelTO();
            });
            this.On<ProfileKeyValue>("v/profile/setValue", (user, to) => {
                user.values[to.key] = to.value;
                return new ModelTO();
            });
            this.On<SetSkinTO>("v/hero/saveHero", (user, to) => {
                var hero = user.GetHero(to.heroId) ?? throw new ApiError(ErrorCode.NOT_FOUND);
                hero.skinIndex = to.skinIndex;
                hero.skinBuildingIndex = to.skinBuildingIndex;
                user.heroClientId = hero.clientId;
                return new BuyHeroResponseTO { gold = user.gold, gems = user.gems, item = this.HeroTO(hero) };
            });

        }

    }

}
