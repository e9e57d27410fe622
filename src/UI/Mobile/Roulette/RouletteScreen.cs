/*
 * Screen hosting the prize wheel. Each show builds a fixed list of today's items and starts the
 * wheel spinning, and each press asks the server for a spin result. A successful response stops
 * the wheel on the index the server returned. A failed one shows the no-internet notice and raises
 * the error, and the wheel keeps spinning because Stop is not called.
 */
using MW2.Managers;
using MW2.UI.Mobile.Roulette.Components;
using UnityEngine.UI.Windows.Components;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using ButtonComponent = UnityEngine.UI.Windows.Components.ButtonComponent;
using CarouselComponent = UnityEngine.UI.Windows.Components.CarouselComponent;
using LinkerComponent = UnityEngine.UI.Windows.Components.LinkerComponent;

namespace MW2.UI.Mobile.Roulette
{
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;


    public class RouletteScreen : RouletteScreenBase
    {

        private RouletteComponent roulette;

        public override void OnInit()
        {
            base.OnInit();

            // The wheel is taken from the NORMAL layer; OnShowBegin uses it without a null check.
            this.GetLayoutComponent(out this.roulette, WindowLayoutLayer.NORMAL);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Built anew on every show; each of the 23 entries has its own award type and sets
            // only the fields that type uses, leaving the rest at their defaults.
            var data = new Data();
            data.lumens = 2;
            data.todayItems = new Data.Item[] {
                new Data.Item { awardType = Data.AwardType.AvatarBorders, value = 7 },
                new Data.Item { awardType = Data.AwardType.Avatars, value = 5 },
                new Data.Item { awardType = Data.AwardType.BattlesWithoutRatingDecreasing, value = 3 },
                new Data.Item { awardType = Data.AwardType.BetterChestsDropChance },
                new Data.Item { awardType = Data.AwardType.CampaignEpisodes, value = 1 },
                new Data.Item { awardType = Data.AwardType.ChargesLimitIncrease, value = 10, value2= 1, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.ChargesUnlim, value= 1, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.Chests, value = 7 },
                new Data.Item { awardType = Data.AwardType.ChestsImmediatelyOpeningCostDecrease, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.ChestsOpeningSpeedIncrease, value= 2, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.Gems, value= 100 },
                new Data.Item { awardType = Data.AwardType.GemsOnVictoryInNextBattle, value= 20 },
                new Data.Item { awardType = Data.AwardType.GemsX2InShop, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.Gold, value= 100 },
                new Data.Item { awardType = Data.AwardType.GoldOnVictoryInNextBattle, value= 200 },
                new Data.Item { awardType = Data.AwardType.HeroCards, value= 1, value2= 2, value3= 20 },
                new Data.Item { awardType = Data.AwardType.HeroSouls, value= 7, value2= 10 },
                new Data.Item { awardType = Data.AwardType.HeroUnlock, value= 2 },
                new Data.Item { awardType = Data.AwardType.HeroUpgrade, value= 1 },
                new Data.Item { awardType = Data.AwardType.RatingOnLoses, value= 2, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.RatingOnWins, value= 2, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.RussianRoulette, value= 3, effectTime = 86400 },
                new Data.Item { awardType = Data.AwardType.ShopSale, value= 1 },
            };

            // Calling SetInfo on every show restarts the spin; the press handler only forwards to
            // DoButtonPress.
            this.roulette.SetInfo(data.todayItems, () =>
            {
                this.DoButtonPress();
            });
        }

        void DoButtonPress()
        {
            // The component has already resumed spinning when this request starts, so the wheel
            // keeps turning until the response arrives.
            NetworkManager.RouletteSpin(response =>
            {
                if (response.WithError() == false)
                {
                    // Stop acts only while autoSpin is set, so a response that arrives after the
                    // wheel has stopped has no effect.
                    this.roulette.Stop(response.data.index);
                }
                else
                {
                    // On error the no-internet notice and the global error handler both run, in
                    // that order.
                    OfflineManager.instance.ShowNoInternet();
                    GameManager.RaiseError(response);
                }
            });
        }

    }

}
