/*
 * Shows a newly received thing by loading the thing's own view prefab into a linker, then filling
 * the ThingItemComponent found there with the local profile's things.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Profile.Things.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.NewThingPopup.Components
{
    public class NewThingComponent : WindowComponent
    {
        public LinkerComponent linker;
        
        public void SetInfo(ProfileThings.ProfileThing info)
        {
            ProfileThings profileThingsData = SocialUtils.GetActive().GetLocalProfile(0).things;

            linker.Unload();
            linker.prefabResource = new ResourceAuto(info.info.view);
            linker.Get<ThingItemComponent>().SetInfo(profileThingsData, info, null);
        }
    }
}
