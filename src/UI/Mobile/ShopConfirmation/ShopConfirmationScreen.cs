/*
 * Yes/no confirmation popup whose answer reaches the caller as one boolean through onResult.
 * OnParametersPass sets whether buying is allowed, the text key and the callback. OnShowBegin
 * shows the confirm button and its container only when buying is allowed, and it picks the
 * message. Confirming reports true and hides. Every other way out, including the back button and
 * DoNo, reports false from OnHideBegin.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;

using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;

namespace MW2.UI.Mobile.ShopConfirmation {
    using UnityEngine.UI.Windows.Components;
    
    public class ShopConfirmationScreen : ShopConfirmationScreenBase {
        
        public LocalizationKey defaultText;
        
        public LocalizationKey keyCantBuy;

        private WindowLayoutElement buttonContainer;
        
        private ButtonComponent button;
        
        private ButtonComponent backButton;
        
        private TextComponent text;
        
        private LocalizationKey keyText;
        
        private bool canBuy;
        
        private System.Action<bool> onResult;
        
        public void OnParametersPass(bool canBuy, System.Action<bool> onResult) {
            // This overload uses the defaultText key set in the inspector.
            this.keyText = this.defaultText;
            this.canBuy = canBuy;
            this.onResult = onResult;
        }

        public void OnParametersPass(bool canBuy, LocalizationKey keyText, System.Action<bool> onResult) {
            this.keyText = keyText;
            this.canBuy = canBuy;
            this.onResult = onResult;
        }

        public override void OnInit() {
            base.OnInit();
            this.buttonContainer = this.GetLayoutContainer(LayoutTag.Tag4);
            this.GetLayoutComponent<ButtonComponent>(out this.button, LayoutTag.Tag6);
            this.button.SetCallback(new System.Action(this.DoYes));
            // The button is not shown on start. OnShowBegin sets its visibility from canBuy.
            this.button.showOnStart = false;
            this.GetLayoutComponent<TextComponent>(out this.text, LayoutTag.Tag0);
            this.GetLayoutComponent<ButtonComponent>(out this.backButton, LayoutTag.Tag7);
            this.backButton.SetCallback(new System.Action(events.backButtonBehaviour.Call));
        }

        public override void OnShowBegin() {
            base.OnShowBegin();
            this.buttonContainer.ShowHide(this.canBuy);
            this.button.ShowHide(this.canBuy);
            if (this.keyText.IsNone() == false) {
                this.text.SetText(this.keyText);
            }
            // When buying is not allowed and keyCantBuy is set, it replaces the text chosen above,
            // so the cannot-buy message is the one shown.
            if (this.canBuy == false && this.keyCantBuy.IsNone() == false) {
                this.text.SetText(this.keyCantBuy);
            }            
        }
        
        public override void OnHideBegin() {
            // onResult is cleared after each invoke. DoYes clears it before hiding, so a confirmed
            // popup does not also report false here.
            if (this.onResult != null) this.onResult.Invoke(false);
            this.onResult = null;
            base.OnHideBegin();
        }
        
        public void DoYes() {
            if (this.onResult != null) this.onResult.Invoke(true);
            this.onResult = null;
            this.Hide();
        }
        
        public void DoNo() {
            this.Hide();
        }
    }
}
