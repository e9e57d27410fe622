/*
 * Keeps a list of active offers up to date. It rebuilds its items on each show and whenever the
 * local profile raises OffersChanged, and the callback stays registered from init to deinit.
 * Clicking an item shows that offer through OffersManager.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.MainMenu.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components
{
    public class OffersListComponent : ListComponent
    {
        public override void OnInit()
        {
            base.OnInit();

            var localProfile = SocialUtils.GetActive().GetLocalProfile();
            localProfile.AddCallback(CallbackEventType.OffersChanged, this.OnOffersChanged);
        }
        
        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);
            
            var localProfile = SocialUtils.GetActive().GetLocalProfile();
            localProfile.RemoveCallback(CallbackEventType.OffersChanged, this.OnOffersChanged);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            this.UpdateOffers(SocialUtils.GetActive().GetLocalProfile());
        }
        
        public void OnOffersChanged(IProfile profile)
        {
            // A profile that is not an ILocalProfile becomes null and is ignored by UpdateOffers.
            this.UpdateOffers(profile as ILocalProfile);
        }
        
        public void UpdateOffers(ILocalProfile profile)
        {
            if (profile == null) return;
            var offers = profile.offers.GetActiveItems();
            // Each rebuild sets the item count to the current number of active offers, and every
            // item's click is bound to its own offer.
            this.SetItems<OffersItemComponent>(offers.Length, (item, index) =>
            {
                item.SetInfo(offers[index]);
                item.SetCallback(() => this.Do(offers[index]));
            });
        }

        public void Do(IProfileOffer offer)
        {
            OffersManager.Show(offer, true);
        }
    }
}
