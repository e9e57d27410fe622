/*
 * Turns the server's shop data into typed shop items and keeps them for the IProfileShop getters.
 * SetInfo sorts the flat item list by type code into gold, chest and offer arrays. It also builds
 * card and soul items with step-based prices and keeps the optional hero90 chest. SetInfo must run
 * before the getters, which return null until then. Buy only advances an item's local step index,
 * which raises the price of later purchases.
 */
using UnityEngine;
using System.Linq;
using MW2.ServerApi;

namespace MW2.Managers.SocialPlatforms {
    public class ProfileShop : IProfileShop {

        private ChestItem[] chestItems;
        private GoldItem[] goldItems;
        private OfferItem[] offerItems;
        private CardItem[] cards;
        private SoulItem[] souls;
        private ChestItem chestHero90;

        public ProfileShop() {

        }

        public void SetInfo(FairDataTO data) {

            // A null payload keeps whatever a previous call stored.
            if (data == null) return;

            // Pooled lists collect items and are released right after being copied to arrays, so
            // the arrays are the only lasting storage.
            var goldItems = ME.ListPool<GoldItem>.Get();
            var chestItems = ME.ListPool<ChestItem>.Get();
            var offerItems = ME.ListPool<OfferItem>.Get();

            for (int i = 0; i < data.items.Length; ++i) {
                var item = data.items[i];
                // Type 1 becomes a gold item, 2 a chest and 3 an offer; any other code is dropped.
                if (item.type == 1) {
                    
                    goldItems.Add(new GoldItem(item));

                } else if (item.type == 2) {
                    
                    chestItems.Add(new ChestItem(item));

                } else if (item.type == 3) {

                    offerItems.Add(new OfferItem(item));

                }
            }

            this.chestItems = chestItems.ToArray();
            ME.ListPool<ChestItem>.Release(chestItems);

            this.goldItems = goldItems.ToArray();
            ME.ListPool<GoldItem>.Release(goldItems);

            this.offerItems = offerItems.ToArray();
            ME.ListPool<OfferItem>.Release(offerItems);

            // With no cards from the server, five random cards are written back into data with
            // step 0 and a step price of 2. Range(1, 5) on ints yields skill ids 1 to 4.
            if (data.cards == null) {

                data.cards = new FairDataTO.CardTO[5] {
                    new FairDataTO.CardTO() { heroId = HeroesManager.GetRandomItem().info.clientId, skillId = UnityEngine.Random.Range(1, 5), step = 0, },
                    new FairDataTO.CardTO() { heroId = HeroesManager.GetRandomItem().info.clientId, skillId = UnityEngine.Random.Range(1, 5), step = 0, },
                    new FairDataTO.CardTO() { heroId = HeroesManager.GetRandomItem().info.clientId, skillId = UnityEngine.Random.Range(1, 5), step = 0, },
                    new FairDataTO.CardTO() { heroId = HeroesManager.GetRandomItem().info.clientId, skillId = UnityEngine.Random.Range(1, 5), step = 0, },
                    new FairDataTO.CardTO() { heroId = HeroesManager.GetRandomItem().info.clientId, skillId = UnityEngine.Random.Range(1, 5), step = 0, },
                };

                data.cardStepGold = 2;

            }

            // Missing souls become an empty array, so the loop below builds no soul items.
            if (data.souls == null) data.souls = new FairDataTO.SoulTO[0];

            this.cards = new CardItem[data.cards.Length];
            for (int i = 0; i < this.cards.Length; ++i) {
                // The same per-step value is passed as both start price and step price.
                this.cards[i] = new CardItem(data.cards[i], data.cardStepGold, data.cardStepGold);
            }

            this.souls = new SoulItem[data.souls.Length];
            for (int i = 0; i < this.souls.Length; ++i) {
                this.souls[i] = new SoulItem(data.souls[i], data.soulStepGold, data.soulStepGold);
            }

            // chestHero90 is replaced only when the payload has one; otherwise the earlier value
            // stays.
            if (data.hero90 != null) {
                var item = data.hero90;
                this.chestHero90 = new ChestItem(item);
            }

        }

        public abstract class ItemBase {

            public long id;
            public int clientId;
            public string key;
            public int price;

            public ItemBase(FairDataTO.ItemTO data) {
                this.id = data.id;
                this.clientId = data.clientId;
                this.key = data.key;
                this.price = data.price;
            }

        }

        public class GoldItem : ItemBase {

            public int gold;

            public GoldItem(FairDataTO.ItemTO data) : base(data) {

                this.gold = data.gold;

            }

        }

        public class ChestItem : ItemBase {

            public int chestId;

            public ChestItem(FairDataTO.ItemTO data) : base(data) {

                this.chestId = data.chestId;

            }

        }

        public class OfferItem : ItemBase {

            public OfferItem(FairDataTO.ItemTO data) : base(data) {

            }

        }

        public class CardItem {

            public long id;
            public int heroId;
            public int skillId;
            public int stepIndex;
            public int cardPriceStart;
            public int cardPriceStep;

            public CardItem(FairDataTO.CardTO data, int cardPriceStart, int cardPriceStep) {

                this.id = data.id;
                this.heroId = data.heroId;
                this.skillId = data.skillId;
                this.stepIndex = data.step;
                this.cardPriceStart = cardPriceStart;
                this.cardPriceStep = cardPriceStep;

            }

            /// <summary>
            /// Sums the prices of steps stepIndex+1 through stepIndex+count, each step costing its
            /// number times cardPriceStep. For example, stepIndex 2, count 3 and step 2 give (6 +
            /// 6) * 2 = 24, which equals (3+4+5) * 2.
            /// </summary>
            public int GetPrice(int count) {

                return (this.stepIndex * count + count * (count + 1) / 2) * this.cardPriceStep;

            }

            public int GetPrice() {
                
                return this.GetPrice(1);

            }

        }

        public class SoulItem {

            public long id;
            public int heroId;
            public int stepIndex;
            public int priceStart;
            public int priceStep;

            public SoulItem(FairDataTO.SoulTO data, int priceStart, int priceStep) {

                this.id = data.id;
                this.heroId = data.heroId;
                this.stepIndex = data.step;
                this.priceStart = priceStart;
                this.priceStep = priceStep;

            }

            public int GetPrice(int count) {

                // Same step sum as for cards, clamped so a negative step price yields 0, not a
                // negative cost.
                return Mathf.Max(0, (this.stepIndex * count + count * (count + 1) / 2) * this.priceStep);

            }

            public int GetPrice() {

                return this.GetPrice(1);

            }

        }

        /// <summary>
        /// Advances the step so the next GetPrice starts higher. No currency is checked or spent
        /// here.
        /// </summary>
        public void Buy(CardItem card, int count) {

            card.stepIndex += count;

        }

        public void Buy(SoulItem soul, int count) {

            soul.stepIndex += count;

        }

        /// <summary>
        /// The getters return the stored arrays themselves, so callers see later Buy step changes
        /// and share the same instances.
        /// </summary>
        ProfileShop.CardItem[] IProfileShop.GetCards() {
            
            return this.cards;

        }

        ProfileShop.SoulItem[] IProfileShop.GetSouls() {

            return this.souls;

        }

        ProfileShop.GoldItem[] IProfileShop.GetGoldItems() {
            
            return this.goldItems;

        }

        ProfileShop.OfferItem[] IProfileShop.GetOfferItems() {
            
            return this.offerItems;

        }

        ProfileShop.ChestItem[] IProfileShop.GetChestItems() {
            
            return this.chestItems;

        }

        ProfileShop.ChestItem IProfileShop.GetChestHero90() {
            
            return this.chestHero90;

        }

    }

}
