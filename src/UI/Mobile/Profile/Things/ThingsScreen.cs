/*
 * Screen that shows a profile's things and writes slot changes to the server. The profile arrives
 * through OnParametersPass. Every show and every offline-mode change clears and rebuilds the
 * ThingsComponent, whose UpdateInfo reads the offline state itself. DoPutThingIntoSlot is the
 * callback handed to that component.
 */
using MW2.Managers;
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
using MW2.Managers.SocialPlatforms;

namespace MW2.UI.Mobile.Profile.Things
{
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;


    public class ThingsScreen : ThingsScreenBase
    {

        private Components.ThingsComponent things;
        private ButtonComponent backButton;
        private IProfile profile;

        public void OnParametersPass(IProfile profile)
        {
            this.profile = profile;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out backButton, LayoutTag.Tag0);
            this.backButton.SetCallback(this.events.backButtonBehaviour.Call);

            this.GetLayoutComponent(out this.things, WindowLayoutLayer.NORMAL);

        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.OnOfflineModeChanged(SocialUtils.IsOfflineMode());
        }

        public override void OnManualEvent<T>(T data)
        {
            base.OnManualEvent<T>(data);

            if (data is IOfflineModeChanged)
            {
                this.OnOfflineModeChanged((data as IOfflineModeChanged).offlineMode);
            }
        }

        public void OnOfflineModeChanged(bool offlineMode)
        {
            // The flag is not used here; the rebuild reads the mode again through SocialUtils.
            this.UpdateAll();
        }

        public void UpdateAll()
        {
            this.SetInfo(this.profile);
        }

        public void SetInfo(IProfile profile)
        {
            // Clears the list before Init so the items are built again from scratch.
            this.things.Clear();
            this.things.Init(profile, this.DoPutThingIntoSlot);
        }

        public void DoPutThingIntoSlot(int slotId, ProfileThings.ProfileThing thing, System.Action callback)
        {
            NetworkManager.PutThingIntoSlot(slotId, thing.id, response =>
            {
                // Only a successful response updates the local editable profile.
                if (response.WithError() == false)
                {
                    SocialUtils.GetActive().GetLocalProfileForEdit().PutThingIntoSlot(slotId, thing);
                }
                
                // Runs on success and on error, so the component refreshes its view in both cases.
                callback();
            });
        }

    }

}
