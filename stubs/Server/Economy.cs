// Stand-in for the game's servers: the economy (see Stand.cs): chest slots started and opened (by time or by gems),
// their drops, campaign chests, cargoes, the roulette, hero craft and charges, the fair, gold for gems and video
// rewards. Every price and drop table is the catalog's; gold, gems, souls and cards follow what the player does.
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.ServerApi;
using MW2.ServerApi.Gifts;

namespace Server {

    public sealed partial class Stand {

        private readonly Random random = new Random();

        private int ChestSeconds(int clientId) {

            var chest = this.catalog.Chest(clientId);
            return (chest != null ? (int)Math.Ceiling(chest.hours * 3600f) : 0);

        }

        // The free chests (a negative id, the game's free chest kind): one more each time its hours pass, up to the capacity.
        private ChestsTO.FreeTO FreeChest(User user) {

            var id = this.catalog.data.freeChest;
            var seconds = this.ChestSeconds(id);
            var max = this.catalog.data.chests.capacity.free;
            var now = DateTime.UtcNow;
            while (user.freeChests < max && user.freeChestAt <= now) {
                ++user.freeChests;
                user.freeChestAt = (user.freeChests < max ? user.freeChestAt.AddSeconds(seconds) : DateTime.MaxValue);
            }
            var left = (user.freeChests < max ? (int)Math.Ceiling((user.freeChestAt - now).TotalSeconds) : 0);
            return new ChestsTO.FreeTO { id = id, clientId = id, ready = (user.freeChests > 0), count = user.freeChests, countMax = max, sec = left, secMax = seconds };

        }

        // The wins chest (the game's wins chest kind): ready once the player has won its capacity of games.
        private ChestsTO.WinsTO WinsChest(User user) {

            var id = this.catalog.data.winsChest;
            var max = this.catalog.data.chests.capacity.wins;
            return new ChestsTO.WinsTO { id = id, clientId = id, ready = (max > 0 && user.wins >= max), count = Math.Min(user.wins, max), countMax = max, secMax = this.ChestSeconds(id) };

        }

        private int Roll(ChestDataTO.Range range) {

            return (range == null || range.max < range.min ? 0 : this.random.Next(range.min, range.max + 1));

        }

        private bool Chance(ChestDataTO.Chance chance) {

            return chance != null && this.random.Next(100) < chance.chance;

        }

        /// <summary>A chest's drop by its table (gold, gems and souls by chance, cards of heroes the player has), given to the user.</summary>
        private ChestDropResponseTO Drop(User user, int chestClientId) {

            var chest = this.catalog.Chest(chestClientId) ?? throw new ApiError(ErrorCode.NOT_FOUND);
            var drop = new ChestDropResponseTO { gold = this.Roll(chest.gold), cards = new ChestDropResponseTO.CardTO[0] };
            if (this.Chance(chest.gems) == true) drop.gems = this.Roll(chest.gems);
            if (this.Chance(chest.souls) == true) {

                var locked = user.heroes.Where(x => x.level == 0).ToList();
                if (locked.Count > 0) drop.souls = new ChestDropResponseTO.CardTO { heroId = locked[this.random.Next(locked.Count)].clientId, count = this.Roll(chest.souls) };

            }
            var owned = user.heroes.Where(x => x.level > 0 && this.catalog.heroSkills[x.clientId] > 0).ToList();
            var count = this.Roll(chest.cards);
            if (owned.Count > 0 && count > 0) {

                var kinds = Math.Max(1, Math.Min(count, this.Roll(chest.cards.kind)));
                var cards = new List<ChestDropResponseTO.CardTO>();
                for (int i = 0; i < kinds; ++i) {

                    var share = count / kinds + (i < count % kinds ? 1 : 0);
                    var hero = owned[this.random.Next(owned.Count)].clientId;
                    cards.Add(new ChestDropResponseTO.CardTO { heroId = hero, skillId = this.random.Next(1, Math.Min(4, this.catalog.heroSkills[hero]) + 1), count = share });

                }
                drop.cards = cards.ToArray();

            }
            this.Give(user, drop);
            return drop;

        }

        private void Give(User user, ChestDropResponseTO drop) {

            user.gold += drop.gold;
            user.gems += drop.gems;
            if (drop.souls != null) user.GetHero(drop.souls.heroId).souls += drop.souls.count;
            foreach (var card in drop.cards) user.GetHero(card.heroId).cards[card.skillId - 1] += card.count;

        }

        private void Pay(User user, int gold, int gems) {

            if (user.gold < gold || user.gems < gems) throw new ApiError(ErrorCode.NOT_ENOUGH_MONEY);
            user.gold -= gold;
            user.gems -= gems;

        }

        private Slot GetSlot(User user, long slotId) {

            return user.slots.FirstOrDefault(x => x.slotId == slotId) ?? throw new ApiError(ErrorCode.NOT_FOUND);

        }

        private void RegisterEconomyCalls() {

            this.On<ModelTO>("v/db/heroes", (user, to) => new HeroResponseTO { heroes = this.catalog.data.heroes.Where(x => this.catalog.heroes.Contains(x.clientId)).ToList() });
            this.On<ModelTO>("v/db/craft", (user, to) => new CraftDataTO { heroes = this.catalog.data.craft });
            this.On<ModelTO>("v/db/chests", (user, to) => {
                var data = this.catalog.data.chests;
                return new ChestDataTO {
                    gemSeconds = data.gemSeconds, videoSeconds = data.videoSeconds, videoCharges = data.videoCharges, chargeGems = data.chargeGems,
                    capacity = data.capacity,
                    chests = data.chests.Where(x => this.catalog.chests.Contains(x.id)).ToArray(),
                };
            });

            // One slot opens at a time.
            this.On<IdTO>("v/profile/startchest", (user, to) => {
                var slot = this.GetSlot(user, to.id);
                if (slot.started == true || user.slots.Any(x => x.started == true && x.readyAt > DateTime.UtcNow)) throw new ApiError(ErrorCode.NOT_AVAILABLE);
                slot.started = true;
                slot.readyAt = DateTime.UtcNow.AddSeconds(this.ChestSeconds(slot.clientId));
                return new ModelTO();
            });
            // By gems: one gem for each gemSeconds left (rounded up), the time left being the whole time of a slot not started.
            this.On<OpenChestTO>("v/profile/openchest", (user, to) => {
                if (to.id == this.catalog.data.freeChest) {
                    var free = this.FreeChest(user);
                    if (free.count == 0) throw new ApiError(ErrorCode.NOT_AVAILABLE);
                    if (user.freeChests-- == free.countMax) user.freeChestAt = DateTime.UtcNow.AddSeconds(free.secMax);
                    return this.Drop(user, free.id);
                }
                if (to.id == this.catalog.data.winsChest) {
                    if (this.WinsChest(user).ready == false) throw new ApiError(ErrorCode.NOT_AVAILABLE);
                    user.wins = 0;
                    return this.Drop(user, this.catalog.data.winsChest);
                }
                var slot = this.GetSlot(user, to.id);
                var left = (slot.started == true ? (slot.readyAt - DateTime.UtcNow).TotalSeconds : this.ChestSeconds(slot.clientId));
                if (left > 0) {
                    if (to.byGems == false) throw new ApiError(ErrorCode.NOT_AVAILABLE);
                    this.Pay(user, 0, (int)Math.Ceiling(left / this.catalog.data.chests.gemSeconds));
                }
                user.slots.Remove(slot);
                return this.Drop(user, slot.clientId);
            });
            // A campaign season's chest, once its stars are reached.
            this.On<CampaignChestTO>("v/profile/openCampaignChest", (user, to) => {
                var chest = this.EarnedCampaignChests(user, to.seasonId).FirstOrDefault(x => x.id == to.id) ?? throw new ApiError(ErrorCode.NOT_AVAILABLE);
                user.campaignChestsOpened.Add((to.seasonId, to.id));
                return this.Drop(user, chest.clientId);
            });
            this.On<IdTO>("v/profile/openCargo", (user, to) => {
                if (to.id < 0 || to.id >= user.cargoes.Count) throw new ApiError(ErrorCode.NOT_FOUND);
                var cargo = user.cargoes[(int)to.id];
                user.cargoes.RemoveAt((int)to.id);
                var drop = new ChestDropResponseTO { cards = new ChestDropResponseTO.CardTO[0] };
                switch ((MW2.ServerApi.Gifts.Type)cargo.type) {
                    case MW2.ServerApi.Gifts.Type.Chest: return new RouletteCloseResponseTO { drop = this.Drop(user, cargo.chest.id) };
                    case MW2.ServerApi.Gifts.Type.Gold: drop.gold = cargo.gold.value; break;
                    case MW2.ServerApi.Gifts.Type.Gems: drop.gems = cargo.gems.value; break;
                    case MW2.ServerApi.Gifts.Type.Soul: drop.souls = new ChestDropResponseTO.CardTO { heroId = cargo.soul.heroId, count = cargo.soul.count }; break;
                    case MW2.ServerApi.Gifts.Type.Card: drop.cards = new[] { new ChestDropResponseTO.CardTO { heroId = cargo.card.heroId, skillId = cargo.card.skillId, count = cargo.card.count } }; break;
                }
                this.Give(user, drop);
                return new RouletteCloseResponseTO { drop = drop };
            });
            // Each spin of a day costs the next price of the catalog's list (the last one repeats).
            this.On<ModelTO>("v/profile/rouletteSpin", (user, to) => {
                var roulette = this.catalog.data.roulette;
                var day = DateTime.UtcNow.Date;
                if (user.rouletteDay != day) {
                    user.rouletteDay = day;
                    user.rouletteSpins = 0;
                }
                Func<int, int> price = step => roulette.gems[Math.Min(step, roulette.gems.Length - 1)];
                this.Pay(user, 0, price(user.rouletteSpins));
                ++user.rouletteSpins;
                return new RouletteSpinResponseTO { index = this.random.Next(roulette.items), step = user.rouletteSpins, gems = user.gems, nextGems = price(user.rouletteSpins) };
            });

            // A hero not yet had takes its souls of level 0; a level up takes the level's cards of each of the four skills and its gold.
            this.On<IdTO>("v/profile/craft", (user, to) => {
                var hero = user.GetHero((int)to.id) ?? throw new ApiError(ErrorCode.NOT_FOUND);
                if (hero.level == 0) {
                    var souls = this.catalog.data.heroes.FirstOrDefault(x => x.clientId == hero.clientId)?.souls;
                    if (souls == null || souls.Length == 0 || hero.souls < souls[0]) throw new ApiError(ErrorCode.NOT_ENOUGH_MONEY);
                    hero.souls = 0;
                } else {
                    var cost = this.catalog.data.craft.FirstOrDefault(x => x.level == hero.level) ?? throw new ApiError(ErrorCode.NOT_AVAILABLE);
                    if (hero.cards.Any(x => x < cost.cards) == true) throw new ApiError(ErrorCode.NOT_ENOUGH_MONEY);
                    this.Pay(user, cost.gold, 0);
                    for (int i = 0; i < hero.cards.Length; ++i) hero.cards[i] -= cost.cards;
                    user.exp += cost.exp;
                }
                ++hero.level;
                return new ModelTO();
            });
            // The current hero's charges filled for gems (chargeGems a charge, rounded up).
            this.On<ModelTO>("v/profile/charge", (user, to) => {
                var hero = user.GetHero(user.heroClientId) ?? throw new ApiError(ErrorCode.NOT_FOUND);
                this.Pay(user, 0, (int)Math.Ceiling(this.catalog.data.chests.chargeGems * (this.catalog.data.chargesMax - hero.charges)));
                hero.charges = this.catalog.data.chargesMax;
                return new ChargeResponseTO();
            });

            // The store's products of the game's shop items; nothing is ever bought (purchases go through the store, unpaid).
            this.On<MarketViewRequestTO>("v/market/shop", (user, to) => {
                var shop = this.catalog.data.shop;
                return new ShopTO {
                    version = shop.version,
                    gemsItems = (shop.gemsItems ?? new ProductGemsTO[0]).Where(x => this.catalog.shopItems.Contains(x.clientId)).ToArray(),
                    campaignItems = shop.campaignItems ?? new ProductCampaignTO[0],
                    starterPacks = shop.starterPacks ?? new ProductStarterPackTO[0],
                    avatarBorders = shop.avatarBorders ?? new ProductAvatarBorderTO[0],
                    offers = shop.offers ?? new ProductOfferTO[0],
                };
            });
            // The player's purchases: each campaign product shown in the shop, none bought.
            this.On<ModelTO>("v/market/get", (user, to) => new UserShopTO {
                purchases = (this.catalog.data.shop.campaignItems ?? new ProductCampaignTO[0]).Select(x => new PurchaseTO { id = x.id, visibleInShop = true }).ToArray(),
            });
            this.On<OfferActivateTO>("v/market/offer/activate", (user, to) => {
                if (this.catalog.data.offers.Any(x => x.clientId == to.clientId) == false) throw new ApiError(ErrorCode.NOT_FOUND);
                if (user.offers.ContainsKey(to.clientId) == true) throw new ApiError(ErrorCode.ALREADY_HAVE);
                user.offers[to.clientId] = to.heroId;
                return new ModelTO();
            });
            this.On<ModelTO>("v/market/fair", (user, to) => this.Fair(user));
            this.On<BuyFairTO>("v/market/fair/buy", (user, to) => this.BuyFair(user, to));
            this.On<BuyFairTO>("v/market/buyGold", (user, to) => {
                if (to.count <= 0) throw new ApiError(ErrorCode.VALIDATION);
                this.Pay(user, 0, (to.count + this.catalog.data.goldPerGem - 1) / this.catalog.data.goldPerGem);
                user.gold += to.count;
                return new ModelTO();
            });
            // A video watched: the opening slot's time is cut (with a slot id), or the hero gets its video charges.
            this.On<IdTO>("v/market/video", (user, to) => {
                if (to != null) this.GetSlot(user, to.id).readyAt -= TimeSpan.FromSeconds(this.catalog.data.chests.videoSeconds);
                return new ModelTO();
            });
            this.On<IdTO>("v/market/videoCharges", (user, to) => {
                var hero = user.GetHero((int)to.id) ?? throw new ApiError(ErrorCode.NOT_FOUND);
                hero.charges += this.catalog.data.chests.videoCharges;
                return new ModelTO();
            });

        }

        /// <summary>The fair: the catalog's items, and its cards and souls at the user's steps (each bought one raises the price).</summary>
        private FairDataTO Fair(User user) {

            var fair = this.catalog.data.fair;
            return new FairDataTO {
                items = fair.items,
                cards = fair.cards.Select(x => new FairDataTO.CardTO { id = x.id, heroId = x.heroId, skillId = x.skillId, step = user.FairStep(x.id) }).ToArray(),
                souls = fair.souls.Select(x => new FairDataTO.SoulTO { id = x.id, heroId = x.heroId, step = user.FairStep(x.id) }).ToArray(),
                cardStepGold = fair.cardStepGold,
                soulStepGold = fair.soulStepGold,
                validSec = fair.validSec,
            };

        }

        // Prices as the game's ProfileShop counts them: n more at step s cost (s*n + n(n+1)/2) steps of gold.
        private FairBuyResponseTO BuyFair(User user, BuyFairTO to) {

            var fair = this.catalog.data.fair;
            var count = Math.Max(1, to.count);
            var item = fair.items.FirstOrDefault(x => x.id == to.id);
            var chests = new List<ChestDropResponseTO>();
            if (item != null) {

                this.Pay(user, 0, item.price);
                if (item.type == 1) user.gold += item.gold;
                if (item.type == 2) chests.Add(this.Drop(user, item.chestId));

            } else {

                var card = fair.cards.FirstOrDefault(x => x.id == to.id);
                var soul = fair.souls.FirstOrDefault(x => x.id == to.id);
                if (card == null && soul == null) throw new ApiError(ErrorCode.NOT_FOUND);
                var step = user.FairStep(to.id);
                this.Pay(user, (step * count + count * (count + 1) / 2) * (card != null ? fair.cardStepGold : fair.soulStepGold), 0);
                user.fairSteps[to.id] = step + count;
                if (card != null) user.GetHero(card.heroId).cards[card.skillId - 1] += count;
                else user.GetHero(soul.heroId).souls += count;

            }
            return new FairBuyResponseTO { chests = chests.ToArray() };

        }

    }

}
