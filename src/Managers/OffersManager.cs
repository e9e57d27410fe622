/*
 * Loads the offer definitions from the local database once, then handles the client side of
 * profile offers: activating each offer with the server, opening the screen that matches its
 * definition, and buying it either as a store product or with gems. After a successful activation
 * or purchase, the profile is fetched again and stored locally. A coroutine then waits for the
 * main menu to be active and runs another activation pass over every offer. The static
 * currentInput carries the clicked hero into activation and display, and is reset when a battle
 * starts or when the last callback of an activation pass arrives.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using static MW2.Managers.SocialPlatforms.ProfileOffers;
using MW2.ServerApi;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Mobile.Offers.BuyFirstGetSecondForFree;
using MW2.UI.Mobile.Offers.BuySeasonPack;
using MW2.UI.Mobile.Offers.DiamondChestsPack;
using MW2.UI.Mobile.Offers.ExtraGems;
using MW2.UI.Mobile.Offers.FirstEpisode;
using MW2.UI.Mobile.Offers.HeroUnlockNow;
using MW2.UI.Mobile.Offers.HeroUpgradeNow;
using MW2.UI.Mobile.Offers.SecondEpisode;
using MW2.UI.Mobile.Offers.StarterPack;
using MW2.UI.Mobile.Offers.WarmUpPack;
using MW2.UI.Mobile.ShopBuyGems;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Analytics;

namespace MW2.Managers
{
    public class OffersManager : BaseManager <OffersManager>
    {
		/// <summary>
		/// Chooses the payment path in Do: Product goes through PurchasesManager, and Gems goes
		/// through a server shop-fair purchase followed by opening a chest locally.
		/// </summary>
		public enum Type : byte
		{
            Product,
            Gems
		}

        /// <summary>
        /// Each value maps to one screen in Show. GetOfferByType also uses it to find the first
        /// profile offer whose definition carries that value.
        /// </summary>
        public enum WindowType : byte
        {
            BuyFirstGetSecondForFree,
            BuySeasonPack,
            DiamondChestsPack,
            ExtraGems,
            FirstEpisode,
            HeroUnlockNow,
            HeroUpgradeNow,
            SecondEpisode,
            StarterPack,
            WarmUpPack,
        }

        /// <summary>
        /// Context for offer activation and display; of its fields, only clickedHero is read in
        /// this class, where it overrides the offer's own hero id.
        /// </summary>
        public struct CurrentInput
        {
            public bool clicked;
            public bool defeat;
            public HeroInfo clickedHero;
            public bool upgrade;
        }
        /// <summary>
        /// Shared static state; CleanUp resets every field to its default, so clickedHero becomes
        /// null and the offer's own hero is used again.
        /// </summary>
        public static CurrentInput currentInput;

        /// <summary>
        /// Offer definitions filled in InitializeLate; GetInfo scans this array, so it must not be
        /// called before initialization has run.
        /// </summary>
        private OfferInfo[] offers;

        public OffersManager()
        {
        }

		public override System.Collections.IEnumerator InitializeLate(Action callback)
		{
            this.offers = DatabaseManager.GetFiltered<OfferInfo>(null);

            // Subscribed so that currentInput is cleared at each battle start, and a hero clicked
            // earlier does not carry over into later offers.
            Battle.onStarted += this.OnBattleStarted;

            return base.InitializeLate(callback);
		}

        private void OnBattleStarted()
        {
            OffersManager.CleanUp();
        }

        public static void CleanUp()
        {
            currentInput = default(CurrentInput);
        }

		/// <summary>
		/// Linear scan over the loaded definitions; returns the first one whose clientId matches,
		/// or null if none does.
		/// </summary>
		public static OfferInfo GetInfo(Int32 clientId)
		{
            var list = OffersManager.instance.offers;
            for (int i = 0, count = list.Length; i < count; ++i)
            {
                if (list[i].clientId == clientId) return list[i];
            }

            return null;
		}

        /// <summary>
        /// Runs the purchase while the async loader is shown, and each outcome hides the loader
        /// before or while the result is reported through callback. When the server reports
        /// NOT_ENOUGH_MONEY, it opens the gem shop. If the player then buys gems, Do is called
        /// again with the same offer, fairKey and callback, so the retry shows a fresh loader and
        /// reports through the original callback.
        /// </summary>
        public static void Do(SocialPlatforms.IProfileOffer offer, string fairKey, Action<bool> callback)
        {
            WindowSystem.ShowAsyncLoader(() => {

                Debug.LogWarning(string.Format("[Offers] Do: {0}", offer.clientId));

                var offerInfo = OffersManager.GetInfo(offer.clientId);
                var type = offerInfo.offerType;
                switch (type)
                {
                    case OffersManager.Type.Product:

                        // The store product is looked up by the same clientId as the offer, and
                        // the definition's chestId is passed along to Purchase.
                        var productOffer = PurchasesManager.GetOffer(offer.clientId);
                        PurchasesManager.Purchase(productOffer, (result) => {

                            WindowSystem.HideAsyncLoader();

                            if (result == true)
                            {
                                Analytics.SendEvent("Offers", "Do", offer.clientId.ToString(), string.Format("{0} secs", offer.time), 1);
                            }

                            // The profile is fetched again whatever the purchase result.
                            // callback(result) runs right after this request starts, so the caller
                            // does not wait for the refreshed profile.
                            NetworkManager.GetProfile(response => {
                                if (response.WithError() == false)
                                {
                                    SocialUtils.GetActive().SetLocalProfile(response.data);
                                    ME.Coroutines.Run(MW2.Managers.OffersManager.TryToActivateAllOffers_YIELD(), null);
                                }
                                return;
                            });

                            callback(result);

                        }, offerInfo.chestId);
                        break;

                    case OffersManager.Type.Gems:

                        NetworkManager.BuyShopFair(offer.GetFairId(fairKey), (response) => {
                        
                            if (response.WithError() == false)
                            {
                                // Opens the bought chest locally with the chests returned by the
                                // server, before the profile refresh.
                                ChestsManager.OpenChestCustom(offerInfo.chestId, response.data.chests);

                                Analytics.SendEvent("Offers", "Do", offer.clientId.ToString(), string.Format("{0} secs", offer.time), 1);

                                NetworkManager.GetProfile(profileResponse => {

                                    // The loader stays up until the profile request returns, so
                                    // callback(true) comes only after the new profile is stored.
                                    WindowSystem.HideAsyncLoader();

                                    if (profileResponse.WithError() == true)
                                    {
                                        callback(false);
                                        GameManager.RaiseError(response);
                                    }
                                    else
                                    {
                                        SocialUtils.GetActive().SetLocalProfile(profileResponse.data);
                                        ME.Coroutines.Run(MW2.Managers.OffersManager.TryToActivateAllOffers_YIELD(), null);
                                        callback(true);
                                    }
                                    return;
                                });
                            }
                            else
                            {
                                WindowSystem.HideAsyncLoader();
                                if (response.error.code == ErrorCode.NOT_ENOUGH_MONEY)
                                {
                                    WindowSystem.Show<ShopBuyGemsScreen>(new System.Action<ShopBuyGemsScreen>(x =>
                                    {
                                        x.OnParametersPass(result =>
                                        {
                                            if(result == true)
                                            {
                                                // Recursing with the same arguments lets the
                                                // original callback receive the retry's outcome.
                                                MW2.Managers.OffersManager.Do(offer, fairKey, callback);
                                            }
                                            else
                                            {
                                                callback(false);
                                            }
                                        });
                                    }));
                                }
                                else if(response.error.code == ErrorCode.NOT_AVAILABLE)
                                {
                                    // NOT_AVAILABLE fails without RaiseError; any other error code
                                    // is both reported through callback and raised.
                                    callback(false);
                                }
                                else
                                {
                                    callback(false);
                                    GameManager.RaiseError(response);
                                }
                            }
                            return;
                        });

                        break;
                }

                return;
            });
        }

        /// <summary>
        /// Does nothing if the main menu is not open when the coroutine starts. Otherwise it yields
        /// until that same window reports Active, then runs one activation pass.
        /// </summary>
        private static System.Collections.Generic.IEnumerator<byte> TryToActivateAllOffers_YIELD()
        {
            var mainMenu = WindowSystem.FindOpened<MainMenuScreen>();
            if(mainMenu != null)
            {
                while (true)
                {
                    if (mainMenu.GetActiveState() == ActiveState.Active) break;

                    yield return 0;
                }

                OffersManager.TryToActivateAllOffers();
            }
        }

        /// <summary>
        /// Calls Activate for every offer in the local profile. Each offer the server accepts is
        /// logged to analytics and its screen is shown, so one pass can open several screens.
        /// Activate returns without calling back when offline, already activated or invalid, so the
        /// callback for the last index may never arrive, and then this pass does not reset
        /// currentInput.
        /// </summary>
        public static void TryToActivateAllOffers()
        {
            Debug.Log("TryToActivateAllOffers");

            var profile = SocialUtils.GetActive().GetLocalProfile();
            if (profile.offers == null) return;

            var offers = profile.offers.GetItems();
            for(int i = 0; i < offers.Length; ++i)
            {
                Debug.Log("TryToActivateAllOffers: " + offers[i]);

                // Copies for the lambda, which runs later; a captured i would by then equal
                // offers.Length and never match the last index.
                var idx = i;
                var offer = offers[i];
                MW2.Managers.OffersManager.Activate(offer, (result) => {

                    if (result)
                    {
                        Analytics.SendEvent("Offers", "Show", offer.clientId.ToString(), string.Format("{0} secs", offer.time), 1);

                        MW2.Managers.OffersManager.Show(offer);
                    }

                    // Only the callback for the last index clears currentInput. Callbacks are
                    // asynchronous, so earlier offers may still report after the reset and be
                    // shown without the clicked hero.
                    if (idx == offers.Length - 1)
                    {
                        MW2.Managers.OffersManager.CleanUp();
                    }

                    return;
                });
            }
        }

        /// <summary>
        /// True only when an offer of this window type is in the profile and has not been activated
        /// yet.
        /// </summary>
        public static bool IsOfferAvailableByType(WindowType windowType)
        {
            var offer = MW2.Managers.OffersManager.GetOfferByType(windowType);
            return offer != null && offer.activated == false;
        }
        /// <summary>
        /// Returns null when the profile has no offers or when no offer's definition has this
        /// window type; otherwise it returns the first match in profile order.
        /// </summary>
        public static SocialPlatforms.IProfileOffer GetOfferByType(WindowType windowType)
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            if (profile.offers == null) return null;

            foreach (var offer in profile.offers.GetItems())
            {
                var info = GetInfo(offer.clientId);
                if (info.windowType == windowType) return offer;
            }

            return null;
        }
        /// <summary>
        /// Sets the activated flag before the request, so repeated calls while it is pending return
        /// early. On reply the flag is cleared and set again only on success, so a failed offer can
        /// be tried again later. The hero id sent is the clicked hero's id, or 0 when there is
        /// none. On success the profile is fetched again and another activation pass is scheduled.
        /// </summary>
        public static void Activate(SocialPlatforms.IProfileOffer offer, System.Action<bool> callback = null)
        {
            if (OfflineManager.IsOfflineMode() == true) return;

            if (offer.activated == true) return;

            if (offer.IsValid() == true)
            {
                (offer as ProfileOffer).SetActivated();

                Debug.LogWarning("[Offers] Activate: " + offer.clientId);

                MW2.Managers.NetworkManager.OfferActivate(offer.clientId, (OffersManager.currentInput.clickedHero != null) ? (int)OffersManager.currentInput.clickedHero.clientId : 0, resp =>
                {
                    (offer as ProfileOffer).SetNotActivated();

                    if(resp.WithError() == false)
					{
                        (offer as ProfileOffer).SetActivated();

                        MW2.Managers.NetworkManager.GetProfile(response => {
                            if (response.WithError() == false)
                            {
                                SocialUtils.GetActive().SetLocalProfile(response.data);
                                ME.Coroutines.Run(MW2.Managers.OffersManager.TryToActivateAllOffers_YIELD(), null);
                            }
                            return;
                        });

                        Debug.LogWarning("[Offers] Activated: " + offer.clientId);

                        // Reports success before the profile refresh started above has finished.
                        if (callback != null) callback(true);
                    }
					else
					{
                        Debug.LogWarning("[Offers] Failed: " + offer.clientId);

                        if (callback != null) callback(false);
                    }
                    return;
                });
            }
        }
        /// <summary>
        /// The return value only says whether an offer of this type exists, not whether activation
        /// succeeded. The outcome arrives through callback, and on success the offer is logged and
        /// shown first. If Activate returns early, callback is never called.
        /// </summary>
        public static bool Activate(WindowType windowType, System.Action<bool> callback = null)
        {
            var offer = MW2.Managers.OffersManager.GetOfferByType(windowType);
            if(offer != null)
            {
                MW2.Managers.OffersManager.Activate(offer, (result) => {

                    if (result)
                    {
                        Analytics.SendEvent("Offers", "Show", offer.clientId.ToString(), string.Format("{0} secs", offer.time), 1);

                        MW2.Managers.OffersManager.Show(offer);
                    }

                    if(callback != null) callback(result);

                    return;
                });
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns false when the profile has no offer of this type; otherwise it returns the
        /// result of the offer overload.
        /// </summary>
        public static bool Show(WindowType windowType, Boolean useOfferHero = false)
        {
            var offer = MW2.Managers.OffersManager.GetOfferByType(windowType);
            if (offer != null) return MW2.Managers.OffersManager.Show(offer, useOfferHero);

            return false;
        }
        /// <summary>
        /// Opens the screen that matches the definition's window type and passes it the offer and a
        /// hero id. The result is true for every WindowType listed below and stays false only for a
        /// value outside them.
        /// </summary>
        public static bool Show(SocialPlatforms.IProfileOffer offer, Boolean useOfferHero = false)
        {
            var result = false;
            
            var info = GetInfo(offer.clientId);

            // A clicked hero wins unless useOfferHero is set. For example, a clicked hero with
            // clientId 7 and useOfferHero false gives heroId 7, while useOfferHero true gives
            // offer.heroId.
            var heroId = (OffersManager.currentInput.clickedHero != null && !useOfferHero) ? (int)OffersManager.currentInput.clickedHero.clientId : offer.heroId;

            switch (info.windowType)
            {
                case WindowType.BuyFirstGetSecondForFree:

                    WindowSystem.Show<BuyFirstGetSecondForFreeScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.BuySeasonPack:

                    WindowSystem.Show<BuySeasonPackScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.DiamondChestsPack:

                    WindowSystem.Show<DiamondChestsPackScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });

                    result = true;
                    break;

                case WindowType.ExtraGems:

                    WindowSystem.Show<ExtraGemsScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.FirstEpisode:

                    WindowSystem.Show<FirstEpisodeScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.HeroUnlockNow:

                    WindowSystem.Show<HeroUnlockNowScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.HeroUpgradeNow:

                    WindowSystem.Show<HeroUpgradeNowScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.SecondEpisode:

                    WindowSystem.Show<SecondEpisodeScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.StarterPack:

                    WindowSystem.Show<StarterPackScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;

                case WindowType.WarmUpPack:

                    WindowSystem.Show<WarmUpPackScreen>(x => {
                        x.OnParametersPass(offer, heroId);
                    });
                    result = true;
                    break;
            }

            return result;
        }
    }
}
