/*
 * Displays one profile thing by loading the thing's own view prefab into a linker and filling it
 * with the local profile's collection.
 */
using MW2.Managers;
using static MW2.Managers.SocialPlatforms.ProfileThings;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Menu.NewThingPopup.Components
{
    public class NewThingComponent : UnityEngine.UI.Windows.WindowComponent
    {
        public LinkerComponent linker;

        public void SetInfo(ProfileThing info)
        {
            var things = SocialUtils.GetActive().GetLocalProfile().things;

            // Unloading first drops the view built for an earlier thing before the prefab resource
            // is pointed at this thing's view.
            this.linker.Unload();
            this.linker.prefabResource = new ResourceAuto(info.info.view);
            // The item view receives the whole local collection together with this thing, so it
            // can place the thing within what the player owns.
            this.linker.Get<MW2.Menu.ProfilePopup.Components.ThingItemComponent>().SetInfo(things, info, null, false);
        }
    }
}
