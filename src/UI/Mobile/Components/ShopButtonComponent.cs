/*
 * Keeps a shop button's gem count, gold count, free-chest badge and special-offer marker in step
 * with the local profile. Showing the button refreshes everything and then subscribes to profile
 * resource and chest changes and to starter-pack completion; hiding it drops those subscriptions,
 * so each show must be paired with a hide. Clicking does nothing but show a no-internet notice
 * while offline; otherwise it runs the base click and marks the special offer as seen. The seen
 * flag is static, so one click hides the offer marker on every instance for the rest of the
 * process.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Analytics;

namespace MW2.UI.Mobile.Components
{
    public class ShopButtonComponent : DefaultButtonComponent
    {
        /// <summary>
        /// Static, so it is shared by all shop buttons and is never reset here; once true, the
        /// offer marker stays hidden.
        /// </summary>
        static bool specialOfferSeen = false;
        public FreeChestComponent freeChestComponent;
        public TextComponent goldValue;

        /// <summary>
        /// When false, value changes animate; when true, they are set at once.
        /// </summary>
        public bool immediately = false;
        public WindowComponent specialOffer;

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            UpdateAll();
            RegisterEvents();
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();
            UnregisterEvents();
        }

        public void RegisterEvents()
        {
            // The profile is fetched again on every call, so registration and unregistration reach
            // the same object only while the active platform's local profile stays the same.
            var profile = SocialUtils.GetActive().GetLocalProfile(ReservedProfileId.Local);

            profile.AddCallback(CallbackEventType.ResourcesChanged, UpdateResources);
            profile.AddCallback(CallbackEventType.ChestsChanged, UpdateResources);

            PurchasesManager.RegisterStarterPackCompleted(UpdateSpecialOffer);
        }

        public void UnregisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile(ReservedProfileId.Local);
            
            profile.RemoveCallback(CallbackEventType.ResourcesChanged, UpdateResources);
            profile.RemoveCallback(CallbackEventType.ChestsChanged, UpdateResources);

            PurchasesManager.UnregisterStarterPackCompleted(UpdateSpecialOffer);
        }

        public void UpdateAll()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile(ReservedProfileId.Local);
            UpdateResources(profile);
            UpdateSpecialOffer();

            // The free-chest count badge is only set when online, so in offline mode it keeps its
            // last value.
            if (OfflineManager.IsOfflineMode() == false)
                SetCount(profile.chests.GetFreeChest().count);
        }

        public override void OnClick()
        {
            if (OfflineManager.IsOfflineMode())
            {
                OfflineManager.instance.ShowNoInternet(1f);
                return;
            }

            base.OnClick();

            if (specialOffer != null)
            {
                // Availability is read before the flag is set, so the click analytics event fires
                // only on the first click while the starter pack is available.
                bool isSpecialOfferAvailable = specialOfferSeen == false && PurchasesManager.IsStarterPackAvailable();
                specialOfferSeen = true;
                // With the flag now true this hides the offer marker at once.
                UpdateSpecialOffer();

                if (isSpecialOfferAvailable)
                    Analytics.SendEvent("Shop", "SpecialOffer", "Click", null, 1);
            }
        }

        public void UpdateSpecialOffer()
        {
            if (specialOffer != null)
            {
                bool isSpecialOfferAvailable = specialOfferSeen == false && PurchasesManager.IsStarterPackAvailable();
                specialOffer.ShowHide(isSpecialOfferAvailable);

                if (isSpecialOfferAvailable)
                    Analytics.SendEvent("Shop", "SpecialOffer", "IsVisible", null, 1);
            }
        }

        public void UpdateResources(IProfile profile)
        {
            // Animation is set before the values so that these updates already use it.
            SetValueAnimate(!immediately);
            goldValue.SetValueAnimate(!immediately);

            var localProfile = profile as ILocalProfile;

            // The button's own value shows gems; the separate gold text shows gold.
            SetValue(localProfile.resources.gems);
            goldValue.SetValue(localProfile.resources.gold);

            var chests_local = profile as ILocalProfile;
            var chests = chests_local.chests;
            freeChestComponent.SetInfo(chests, chests.GetFreeChest());
        }
    }
}
