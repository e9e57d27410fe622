using MW2.Database;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using MW2.Managers.WebAPI;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Transitions;
using MW2;
using MW2.Menu.MainWindowFlow;
using MW2.Menu.MultiplayerGoldTab;
using MW2.Menu.MultiplayerQuickMatchTab;
using MW2.Menu.TopMenu;
using MW2.Menu.MultiplayerRatingTab;
using MW2.UI.Menu;
using MW2.UI.Menu.Components;
using ME;
using MW2.Menu.Generics;
using ME2.Extensions;
using UnityEngine.UI.Windows.Modules;
using Result = MW2.Menu.MainWindowFlow.Result;
using MW2.UI;
using MW2.Backend.Encrypted;
using MW2.Core;
using UniRx;
using MW2.Database.Effects.Main;
using ME2.Backend.WebAPI;
using UnityEngine.UI.Windows.Plugins.Achievements;
using MW2.Database.Effects.Pierce;
using MW2.Menu.Generics.Components;
using MW2.Menu.Generics.Components.InfoBox;
using MW2.Menu.Generics.Components.UniqueSummary;
using MW2.Menu.Multiplayer.Core;
using MW2.TvOS.Common;
using UnityEngine.UI.Windows.Plugins.Audio;
using UnityEngine.UI.Windows.Plugins.OptimizedScroll;

namespace MW2.UI.Social.Username.Components {
    /// <summary>
    /// Holds the name field, a busy indicator and an error line for a save in progress. While the
    /// indicator shows, the field is disabled, so the player cannot edit a name that is being
    /// saved.
    /// </summary>
    public class UsernameInputComponent : WindowComponent {

        public InputFieldComponent username;
        public LinkerComponent indicator;
        public TextComponent errorText;

        public override void OnInit() {

            base.OnInit();

            // Any edit clears the error and the indicator, so a stale error never stays next to a
            // name the player has changed.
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

        private void OnChangeName(string newName) {

            this.HideErrorText();
            this.HideIndicator();

        }

        /// <summary>
        /// Clears the text as well as the indicator, but leaves the error line as it is. Only an
        /// edit or HideErrorText removes that.
        /// </summary>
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

            // The field is disabled for as long as the indicator shows. HideIndicator is the only
            // shown path that enables it again.
            this.username.SetDisabled();
            this.indicator.Show();

        }

        public void HideIndicator() {

            this.username.SetEnabled();
            this.indicator.Hide();

        }

    }

}
