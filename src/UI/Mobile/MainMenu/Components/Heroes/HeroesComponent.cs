/*
 * Lists every hero with a positive client id as tiles and opens the craft flow for the hero that
 * is tapped. Unlike the show-bound components, it subscribes to hero bought, level and card
 * changes when initialised and unsubscribes only on deinit, so the list also refreshes while
 * hidden. Each show rebuilds the list from the current local profile.
 */
using System;
using UnityEngine;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components.Heroes
{
    public class HeroesComponent : CarouselItemComponentBase
    {
        public ListComponent list;

        public override void OnInit()
        {
            base.OnInit();
            RegisterEvents();
        }

        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);
            UnregisterEvents();
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            SetInfo(SocialUtils.GetActive().GetLocalProfile());
        }

        public void RegisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.AddCallback(CallbackEventType.HeroBought, UpdateHeroView);

            profile.AddCallback(CallbackEventType.HeroLevelChanged, UpdateHeroView);
            profile.AddCallback(CallbackEventType.HeroCardsChanged, UpdateHeroView);
        }

        public void UnregisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.RemoveCallback(CallbackEventType.HeroBought, UpdateHeroView);

            profile.RemoveCallback(CallbackEventType.HeroLevelChanged, UpdateHeroView);
            profile.RemoveCallback(CallbackEventType.HeroCardsChanged, UpdateHeroView);
        }

        public void SetInfo(IProfile profile)
        {
            UpdateHeroView(profile);
        }

        public void UpdateHeroView(IProfile profile)
        {
            // Heroes with a client id of 0 or less are left out of the list.
            var heroes = HeroesManager.GetItems(x => x.info.clientId > 0);
            list.SetItems<HeroItemComponent>(heroes.Length,
                delegate (HeroItemComponent item, int index)
                {
                    var heroItem = heroes[index];
                    // Earlier callbacks are cleared first so that a refresh does not leave a
                    // second select handler on the same tile.
                    item.RemoveAllCallbacks();
                    // alwaysOpened is passed as true, so every listed hero reports opened and gets
                    // a select callback.
                    bool isOpened = item.SetInfo(profile, heroItem, true);

                    if (isOpened)
                        item.SetCallback(delegate () { DoSelectHero(item, heroItem); });
                });
        }

        public void DoSelectHero(HeroItemComponent item, HeroesManager.HeroItem heroItem)
        {
            var profile = SocialUtils.GetActive().GetLocalProfile();
            // The profile's hero entry is looked up again at click time, so the craft flow gets
            // the current owned state.
            GetWindow<MainMenuScreen>().FlowCraft(profile.GetHeroItem(heroItem.info));
        }
    }
}
