/*
 * Popup that shows one thing, which must be passed in through OnParametersPass before showing. On
 * each show it resets the optional ConsoleKeys module so its single action and back button trigger
 * the window's back behaviour, then fills the view component.
 */
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.NewThingPopup.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Mobile.NewThingPopup
{
    public class NewThingPopupScreen : NewThingPopupScreenBase
    {
        private NewThingComponent viewInfo;

        private ProfileThings.ProfileThing thingInfo;

        public void OnParametersPass(ProfileThings.ProfileThing thingInfo)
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
            ConsoleKeys console = this.GetModule<ConsoleKeys>();
            // The ConsoleKeys module may be absent, in which case only the view is filled.
            if (console != null)
            {
                console.Clear(true);
                console.AddAction(side => this.events.backButtonBehaviour.Call());
                console.AddBackButton();
            }

            this.viewInfo.SetInfo(this.thingInfo);
        }
    }
}
