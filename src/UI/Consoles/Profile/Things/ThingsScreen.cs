/*
 * Console screen for a profile's things, filled through ThingsComponent with a callback that puts
 * a thing into a slot. Every show and every offline-mode event reinitialises the component from
 * the stored profile. The back action, on both the console and the non-console path, first closes
 * the slots panel if it is open, and only otherwise runs the window's normal back behaviour.
 * Putting a thing into a slot asks the server first and updates the local editable profile only on
 * success.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.Types;
using MW2.UI.Mobile.Profile.Things.Components;
using MW2.UI.Mobile.Profile.Things;

namespace MW2.UI.Consoles.Profile.Things {

    public class ThingsScreen : ThingsScreenBase, IConsoleSelector {
        
        private ThingsComponent things;
        
        private IProfile profile;

        public void OnParametersPass(IProfile profile) {

            this.profile = profile;
            
        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.things, LayoutTag.Main);

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();
            
            // Offline state is read fresh on each show, though only the refresh it triggers
            // matters.
            this.OnOfflineModeChanged(SocialUtils.IsOfflineMode());
            
            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {
                
                consoleKeys.Clear();

                consoleKeys.AddAction();
                // Same two-step logic as the non-console back callback below, so both must be
                // changed together.
                consoleKeys.AddBackButton(() => {

                    if (this.things.slots.IsVisible() == true) {
                        
                        this.things.slots.Hide();
                        
                    } else {
                        
                        this.events.backButtonBehaviour.Call();
                        
                    }
                    
                });

                consoleKeys.RegisterInput(() => {

                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                    
                });
                consoleKeys.RegisterNoInput(() => {});
                consoleKeys.ChangeInput();
                
            }
            
            var noConsoleKeys = this.GetModule<NoConsoleKeys>();
            if (noConsoleKeys != null) {
                
                noConsoleKeys.SetBackCallback(() => {

                    if (this.things.slots.IsVisible() == true) {
                        
                        this.things.slots.Hide();
                        
                    } else {
                        
                        this.events.backButtonBehaviour.Call();
                        
                    }
                    
                });
                
            }
            
        }

        public IWindowNavigation GetNavigationDefault() {

            return this.things.GetNavigationDefault();

        }

        /// <summary>
        /// Only IOfflineModeChanged payloads trigger a refresh; any other data goes to the base
        /// handler alone.
        /// </summary>
        public override void OnManualEvent<T>(T data) {
            
            base.OnManualEvent(data);
            
            if (data is IOfflineModeChanged) {
                
                var eventData = (data as IOfflineModeChanged);
                this.OnOfflineModeChanged(eventData.offlineMode);
                
            }
            
        }

        /// <summary>
        /// The offlineMode value is not used: any change rebuilds the view from the stored profile.
        /// </summary>
        public void OnOfflineModeChanged(bool offlineMode) {
            
            this.UpdateAll();
            
        }

        public void UpdateAll() {
            
            this.SetInfo(this.profile);
            
        }

        public void SetInfo(IProfile profile) {
            
            this.things.Init(profile, this.DoPutThingIntoSlot);

        }

        public void DoPutThingIntoSlot(int slotId, ProfileThings.ProfileThing thing, System.Action callback) {

            // The callback runs whether or not the request failed, so the caller can finish its
            // own state either way. On failure the local profile is left untouched.
            NetworkManager.PutThingIntoSlot(slotId, thing.id, response => {
                
                if (response.WithError() == false) {
                    
                    var localProfile = SocialUtils.GetActive().GetLocalProfileForEdit();
                    localProfile.PutThingIntoSlot(slotId, thing);
                    
                }
                
                callback();
                
            });

        }

    }

}
