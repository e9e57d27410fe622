/*
 * Wraps a username input field with a busy indicator and an error text. The owning screen calls
 * ShowIndicator while a save is pending, which also locks the field. It then calls HideIndicator
 * or ShowErrorText with the outcome. Any edit by the user clears both the error and the indicator
 * through the change callback hooked up in OnInit.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2;
using MW2.Menu.TopMenu;
using MW2.Menu.MultiplayerRatingTab;
using MW2.UI.Menu;
using MW2.UI.Menu.Components;
using ME;
using UnityEngine.UI.Windows.Modules;
using MW2.UI;
using UniRx;
using MW2.TvOS.Common;

namespace MW2.UI.Social.Username.Components {
    public class UsernameInputComponent : WindowComponent {

        public InputFieldComponent username;
        public LinkerComponent indicator;
        public TextComponent errorText;

        public override void OnInit() {

            base.OnInit();

            username.SetOnChangeCallback(this.OnChangeName);

        }

        public InputFieldComponent GetInputField() {

            return this.username;

        }

        public bool HasFocus() {

            return this.username.HasFocus();

        }

        public void SetFocus() {

            this.username.SetFocus();

        }

        public void SetName(string name) {

            this.username.SetText(name);

        }

        public string GetName() {

            return this.username.GetText();

        }

        /// <summary>
        /// Any edit after a failed save clears the error and unlocks the field.
        /// </summary>
        private void OnChangeName(string newName) {

            this.HideErrorText();
            this.HideIndicator();

        }

        public void Reset() {

            this.username.SetText(string.Empty);
            this.HideIndicator();

        }

        public void ShowErrorText(LocalizationKey keyError) {

            this.errorText.SetText(keyError);
            this.errorText.Show();

        }

        public void HideErrorText() {

            this.errorText.Hide();

        }

        public void ShowIndicator() {

            // The field is locked while the indicator shows, so the name cannot change during a
            // pending save.
            this.username.SetDisabled();
            this.indicator.Show();

        }

        public void HideIndicator() {

            this.username.SetEnabled();
            this.indicator.Hide();

        }

    }

}
