/*
 * Lets the player enter a username and passes it to a save callback that the opener supplies
 * through OnParametersPass. Pressing save disables the button, shows the busy indicator and hands
 * over the current text. The opener reports failure through ShowError, which shows the message and
 * re-enables input and saving. The callback is dropped when the screen finishes hiding or is
 * deinitialized, and each show prefills the field with the local profile's user name and points
 * console navigation at the input field.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Social.Username {
    using System;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI.Windows.Extensions;
    using MW2.TvOS.HeroChooserFunction.HeroChooser.Components.Skills;
    using MW2.Menu.MultiplayerRatingTab.Components;
    using MW2.Menu.TopMenu.Components;
    using UnityEngine.UI.Windows.Modules;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using MW2.UI.Social.Username.Components;

    public class UsernameScreen : MW2.UI.Social.Username.UsernameScreenBase, IConsoleSelector {

        private UsernameInputComponent usernameComponent;
        private ButtonComponent headerButton;
        private ButtonComponent saveButton;

        private System.Action<string> onNameSave;

        public void OnParametersPass(System.Action<string> onNameSave) {

            this.onNameSave = onNameSave;

        }

        public override void OnHideEnd() {

            base.OnHideEnd();

            this.onNameSave = null;

        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.headerButton, LayoutTag.HEADER_BUTTON);
            // The header button is optional; the save button and the username component must exist
            // in the layout.
            if (this.headerButton != null) {

                this.headerButton.SetCallback(this.events.backButtonBehaviour.Call);

            }

            this.GetLayoutComponent(out this.saveButton, LayoutTag.SAVE_BUTTON);
            this.saveButton.SetCallback(this.OnSaveClick);
            this.GetLayoutComponent(out this.usernameComponent);
            this.usernameComponent.Reset();

        }

        public override void OnDeinit(System.Action callback) {
            
            base.OnDeinit(callback);

            this.onNameSave = null;

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            this.usernameComponent.SetName(SocialUtils.GetActive().GetLocalProfile(0).userName);

            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {

                // Console keys are rebuilt from scratch on each show, with the input field as the
                // only vertical selector.
                consoleKeys.Clear(true);
                consoleKeys.AddAction(null);
                consoleKeys.AddBackButton(null);
                consoleKeys.RegisterInput(() => {

                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                
                });
                consoleKeys.RegisterNoInput(() => {});
                consoleKeys.ChangeInput();
            }
        }

        public IWindowNavigation GetNavigationDefault() {

            return this.usernameComponent.GetInputField();

        }

        public void Reset() {

            this.usernameComponent.Reset();

        }

        public void ShowError(LocalizationKey keyError) {

            this.usernameComponent.ShowErrorText(keyError);
            this.usernameComponent.HideIndicator();
            this.saveButton.SetEnabled();

        }

        private void OnSaveClick() {

            // Disabling first blocks repeated saves until ShowError re-enables the button. Without
            // a callback, the screen stays in this busy state.
            this.saveButton.SetDisabled();
            this.usernameComponent.ShowIndicator();
            
            this.onNameSave?.Invoke(this.usernameComponent.GetName());

        }

    }

}
