/*
 * Screen that shows a localized image and text chosen by the player's account flags, then hands
 * the drops it was given to ChestsManager when its button is pressed. The button stays disabled
 * for the first 3 seconds after each show finishes.
 */
using System.Collections;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.FirstScreen.Components;
using MW2.User;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.FirstScreen
{
    public class FirstScreenScreen : FirstScreenScreenBase
    {
        public LocalizationKey keyImageGoldPack;
        public LocalizationKey keyImageRoyalPack;
        public LocalizationKey keyImageOther;
        public LocalizationKey keyTextGoldPack;
        public LocalizationKey keyTextRoyalPack;
        public LocalizationKey keyTextOther;
        
        private ContentComponent content;
        private ButtonComponent button;
        private ChestDropResponseTO[] drops;

        public void OnParametersPass(ChestDropResponseTO[] drops)
        {
            this.drops = drops;
        }

        public override void OnInit()
        {
            base.OnInit();
            
            this.GetLayoutComponent(out this.content);
            this.GetLayoutComponent(out this.button);
            
            this.button.SetCallback(this.DoClick);
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            // Disabled first so it cannot be pressed before the coroutine re-enables it.
            this.button.SetDisabled();
            
            var localProfile = SocialUtils.GetActive().GetLocalProfile();
            LocalizationKey keyImage;
            keyImage = new LocalizationKey();
            LocalizationKey keyText;
            keyText = new LocalizationKey();
            var gold = localProfile.HasFlag(UserFlags.Gold);
            var royal = localProfile.HasFlag(UserFlags.Royal);
            // Royal is tested before gold, so a profile with both flags gets the royal content;
            // with neither flag, the other content is used.
            if (royal == true)
            {
                keyImage = this.keyImageRoyalPack;
                keyText = this.keyTextRoyalPack;
            }
            else if (gold == true)
            {
                keyImage = this.keyImageGoldPack;
                keyText = this.keyTextGoldPack;
            }
            else
            {
                keyImage = this.keyImageOther;
                keyText = this.keyTextOther;
            }
            this.content.SetInfo(keyImage, keyText);

            // Stopping earlier coroutines restarts the 3 second delay on a repeated show instead
            // of letting an older timer enable the button early.
            this.StopAllCoroutines();
            this.StartCoroutine(this.EnableButton());
        }

        private IEnumerator EnableButton()
        {
            yield return new WaitForSeconds(3f);
            
            this.button.SetEnabled();
        }

        public void DoClick()
        {
            // The screen hides before the chest opening starts.
            this.Hide();
            
            const int Index = 0;
            // Opens the drops with a fixed index of 0.
            ChestsManager.OpenChestCustom(Index, this.drops);
        }
    }
}
