/*
 * Shows one notification as a list row: subject and body text, an optional lifetime progress bar,
 * and either Yes/No buttons for acceptable notifications or a single OK button for the rest. The
 * owning list calls SetInfo with the notification and two callbacks, and the row redraws from that
 * data both then and again when it is shown. SetInfo also marks the notification read through the
 * notifications manager. Button presses only forward to the stored callbacks, so the accept,
 * decline and removal logic stays with the caller.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.Notifications;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Menu.NotificationsPopup.Components {
    public class NotificationsCellComponent : WindowComponentNavigation {

        public LocalizationKey keyNoButton;
        public LocalizationKey keyYesButton;
        public LocalizationKey keyOkButton;

        [Header("Notifications Cell Component")]
        public TextComponent subject;
        public TextComponent body;
        public LinkerComponent yesButtonLinker;
        public LinkerComponent noButtonLinker;
        private ButtonComponent yesButton;
        private ButtonComponent noButton;
        public ProgressComponent progress;

        private INotification info;
        private System.Action onYes;
        private System.Action onClose;

        /// <summary>
        /// Returns the Yes button when it is visible, which after UpdateButtons happens only for
        /// acceptable notifications, and otherwise the No button; this is the entry point for
        /// controller navigation.
        /// </summary>
        public IWindowNavigation GetFirstSelectable() { return yesButton.IsVisible() ? (IWindowNavigation)yesButton : noButton; }

        public override void OnInit() {

            base.OnInit();

            // The buttons are reached through linkers, so they must be fetched here before any
            // Update method or the callbacks can use them.
            this.yesButtonLinker.Get(out this.yesButton);
            this.noButtonLinker.Get(out this.noButton);
            this.yesButton.SetCallback(this.OnYes);
            this.noButton.SetCallback(this.OnNo);

        }

        public override void OnShowBegin() {
            base.OnShowBegin();
            this.UpdateProgress();
            this.UpdateText();
            this.UpdateButtons();
        }

        public void SetInfo(INotification info, bool autoRead, System.Action onYes, System.Action onClose) {

            this.info = info;
            this.onYes = onYes;
            this.onClose = onClose;

            this.UpdateProgress();
            this.UpdateText();
            this.UpdateButtons();

            // Every call marks the notification read, with an empty success callback and no
            // failure callback.
            NotificationsManager.SetRead(this.info, () => { }, null);

        }

        public void UpdateProgress() {

            if (this.info != null) {

                var hasLifetime = info.GetLifetime() > 0f;
                this.progress.ShowHide(hasLifetime);
                // The value is passed as a function rather than a number, computed as remaining
                // over maximum lifetime, e.g. 3 of 10 gives 0.3.
                this.progress.SetValue(() => {

                    return info.GetLifetime() / info.GetLifetimeMax();

                }, false);

            }

        }

        public void UpdateButtons() {

            // Acceptable notifications get Yes and No labels. Other notifications reuse the No
            // button labelled OK, so the OK press still goes to OnNo and the close callback.
            if (this.info is INotificationAcceptable) {

                noButton.SetText(this.keyNoButton);
                yesButton.SetText(this.keyYesButton);
                yesButtonLinker.Show(AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());
                noButtonLinker.Show(AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());

            } else {

                noButton.SetText(this.keyOkButton);
                yesButtonLinker.Hide(AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());
                noButtonLinker.Show(AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());

            }

        }

        public void UpdateText() {

            // Only text notifications set subject and body; for any other kind the labels keep
            // whatever they last showed.
            if (this.info is INotificationText) {

                var info = this.info as INotificationText;
                this.subject.SetText(info.GetSubject());
                this.body.SetText(info.GetBody());

            }

        }

        public override void OnLocalizationChanged() {
            
            base.OnLocalizationChanged();
            
            this.UpdateText();
            
        }

        public void OnYes() {

            if (this.onYes != null) this.onYes();

        }

        public void OnNo() {

            if (this.onClose != null) this.onClose();

        }

    }

}
