/*
 * Popup that shows one newly received profile thing. OnParametersPass stores the thing, and OnInit
 * resolves the NewThingComponent from the layout. OnShowBegin replaces the console keys with a
 * single back button and passes the stored thing to that component. The parameters therefore have
 * to be passed before the popup opens, or the component receives null.
 */
using static MW2.Managers.SocialPlatforms.ProfileThings;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Menu.NewThingPopup
{
    public class NewThingPopupScreen : NewThingPopupScreenBase
    {
        private MW2.UI.Menu.NewThingPopup.Components.NewThingComponent viewInfo;
        private MW2.Managers.SocialPlatforms.ProfileThings.ProfileThing thingInfo;

        public NewThingPopupScreen()
            : base()
        {

        }

        public void OnParametersPass(ProfileThing thingInfo)
        {
            this.thingInfo = thingInfo;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.viewInfo);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // The ConsoleKeys module is optional. When it is missing, only the thing view is
            // filled.
            var keys = this.GetModule<ConsoleKeys>();
            if (keys != null)
            {
                keys.Clear();
                keys.AddBackButton();
            }

            this.viewInfo.SetInfo(this.thingInfo);
        }
    }
}
