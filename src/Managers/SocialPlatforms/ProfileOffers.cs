/*
 * Holds the player's timed shop offers, built from a server OffersTO. Create picks a subclass from
 * the offer's window type in OffersManager. Subclasses override IsValid to decide, from the
 * current OffersManager input and the local profile, whether the offer applies. Update counts down
 * only activated offers and drops those whose time has run out, reporting whether the array
 * changed.
 */
using System.Linq;
using System.Collections.Generic;

using MW2.Database;
using MW2.ServerApi;

using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
    public class ProfileOffers : IProfileOffers
    {
        public class ProfileOffer : IProfileOffer
        {
            public int clientId { get; private set; }
            public float time { get; private set; }
            public bool activated { get; private set; }
            public bool used { get; private set; }
            public int heroId { get; private set; }

            public ProfileOffer(OffersTO.OfferTO data)
            {
                this.clientId = data.clientId;
                this.time = data.sec;
                this.activated = data.activated;
                this.heroId = data.heroId;
                this.used = false;
            }

            public long GetFairId(string key = null)
            {
                // Takes the first shop offer item with the same clientId and, when key is
                // non-null, the same key. GetPrice uses the same lookup.
                return SocialUtils.GetActive().GetLocalProfile().shop.GetOfferItems().FirstOrDefault(x => x.clientId == this.clientId && (key == null || x.key == key)).id;
            }

            public int GetPrice(string key = null)
            {
                return SocialUtils.GetActive().GetLocalProfile().shop.GetOfferItems().FirstOrDefault(x => x.clientId == this.clientId && (key == null || x.key == key)).price;
            }

            public void SetActivated()
            {
                this.activated = true;
            }

            public void SetNotActivated()
            {
                this.activated = false;
            }

            public void Use()
            {
                this.used = true;
            }

            /// <summary>
            /// Rounded up, so 0.2 seconds left shows as 1.
            /// </summary>
            public int GetSeconds()
            {
                return Mathf.CeilToInt(this.time);
            }

            /// <summary>
            /// Once time goes below zero the offer is marked used, and ProfileOffers.Update removes
            /// it.
            /// </summary>
            public void Update(float deltaTime)
            {
                this.time -= deltaTime;
                if (this.time < 0)
                {
                    this.Use();
                }
            }

            public virtual bool IsValid()
            {
                return true;
            }
        }

        public class HeroUnlockNowOffer : ProfileOffer
        {
            public HeroUnlockNowOffer(OffersTO.OfferTO data) : base(data)
            {
            }

            /// <summary>
            /// The offer qualifies if the current hero has no charges, the player clicked, or the
            /// input is a defeat without an upgrade. It is then valid only if a clicked hero is
            /// known. With zero charges and no clicked hero, this writes the first hero with
            /// clientId &gt; 0 that the profile lacks or cannot play into
            /// OffersManager.currentInput.clickedHero. That write changes the shared input seen by
            /// later checks.
            /// </summary>
            public override bool IsValid()
            {
                var localProfile = SocialUtils.GetActive().GetLocalProfile();
                var chargesCount = localProfile.GetHeroItem().charges.count;

                if (chargesCount == 0 || OffersManager.currentInput.clicked || (OffersManager.currentInput.defeat && !OffersManager.currentInput.upgrade))
                {
                    if (chargesCount == 0 && OffersManager.currentInput.clickedHero == null)
                    {
                        //HACK! Нужно любой герой кликнутый на экране магазине
                        var heroes = HeroesManager.GetItems(x => x.info.clientId > 0);
                        foreach (var hero in heroes)
                        {
                            var info = hero.info;
                            var profileHero = localProfile.GetHeroItem(info);
                            if (profileHero == null || !profileHero.CanPlay())
                            {
                                OffersManager.currentInput.clickedHero = info;
                                break;
                            }
                        }
                    }
                    return OffersManager.currentInput.clickedHero != null;
                }

                return false;
            }
        }

        public class HeroUpgradeNowOffer : ProfileOffer
        {
            public HeroUpgradeNowOffer(OffersTO.OfferTO data) : base(data)
            {
            }

            /// <summary>
            /// Valid for a clicked hero at level 1 to 3 whose card percentage is at least 0.7 and
            /// below 1, or on a defeat with upgrade input. &amp;&amp; binds tighter than ||, so the
            /// percentage range is one side of the or.
            /// </summary>
            public override bool IsValid()
            {
                var localProfile = SocialUtils.GetActive().GetLocalProfile();
                var hero = localProfile.GetHeroItem(OffersManager.currentInput.clickedHero);

                if (hero != null && hero.level >= 1 && hero.level <= 3)
                {
                    if (hero.GetCardsPercentage() >= 0.7f && hero.GetCardsPercentage() < 1f || (OffersManager.currentInput.defeat && OffersManager.currentInput.upgrade))
                        return OffersManager.currentInput.clickedHero != null;
                }

                return false;
            }
        }

        public IProfileOffer[] items;

        public ProfileOffers()
        {
        }

        public void SetInfo(OffersTO data)
        {
            if (data == null || OfflineManager.IsOfflineMode())
            {
                // An empty array rather than null keeps GetItems and GetActiveItems usable in
                // offline mode.
                this.items = new ProfileOffer[0];
                return;
            }
            this.items = new IProfileOffer[data.items.Length];
            for (int i = 0; i < data.items.Length; i++)
            {
                this.items[i] = this.Create(data.items[i]);
            }
        }

        public ProfileOffers.ProfileOffer Create(OffersTO.OfferTO data)
        {
            ProfileOffer offer = null;

            // Any window type other than the two hero types gets the base class, whose IsValid
            // always returns true.
            var info = OffersManager.GetInfo(data.clientId);
            if (info.windowType == OffersManager.WindowType.HeroUnlockNow)
            {
                offer = new HeroUnlockNowOffer(data);
            }
            else if (info.windowType == OffersManager.WindowType.HeroUpgradeNow)
            {
                offer = new HeroUpgradeNowOffer(data);
            }
            else
            {
                offer = new ProfileOffer(data);
            }
            return offer;
        }

        /// <summary>
        /// Returns false when items is null. A removed offer rebuilds the array, and i is
        /// decremented so the element that shifts into slot i is not skipped.
        /// </summary>
        public bool Update(float deltaTime)
        {
            if (this.items == null)
            {
                return false;
            }

            var removeList = false;
            for (int i = 0; i < this.items.Length; i++)
            {
                var item = this.items[i] as ProfileOffer;
                if (item.activated)
                {
                    item.Update(deltaTime);
                    if (item.used)
                    {
                        var list = this.items.ToList();
                        list.Remove(item);
                        this.items = list.ToArray();
                        i--;

                        removeList = true;
                    }
                }
            }

            return removeList;
        }

        IProfileOffer[] IProfileOffers.GetActiveItems()
        {
            // Builds a new array of activated offers on each call.
            return this.items.Where(x => x.activated == true).ToArray();
        }

        IProfileOffer[] IProfileOffers.GetItems()
        {
            return this.items;
        }

        /// <summary>
        /// Returns the first offer with this clientId, or null if none matches.
        /// </summary>
        IProfileOffer IProfileOffers.GetItem(int clientId)
        {
            for (int i = 0; i < this.items.Length; i++)
            {
                if (this.items[i].clientId == clientId)
                {
                    return this.items[i];
                }
            }
            return null;
        }
    }
}
