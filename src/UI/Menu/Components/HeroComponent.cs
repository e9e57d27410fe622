/*
 * Shows one hero as a button that can be locked or unlocked. SetInfo applies the hero's icon and
 * enables the button only while it is unlocked. Lock and Unlock switch the button, the grayscale
 * material, the lock overlay and the selected image, then call SetInfo again so the enabled state
 * matches. While the button is shown, a HeroBought callback on the local profile re-applies the
 * stored info.
 */
using MW2.Database;
using MW2.Extensions;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;

namespace MW2.UI.Menu.Components
{
    public class HeroComponent : RaceChangedButtonComponent
    {
        public bool specialButton;
        public ImageComponent selectedImage;
        public Material grayscale;
        public WindowComponent lockContainer;

        private HeroInfo info;
        private HeroesGridComponent.GenerateType generateType;
        private bool locked;

        public void SetInfo(HeroInfo info, HeroesGridComponent.GenerateType generateType)
        {
            this.info = info;
            this.generateType = generateType;

            // With null info only the fields are stored; the icon, enabled state and hover
            // callback stay as they were.
            if (this.info != null)
            {
                this.SetImage(this.info.GetIcon());
                this.GetImageSource().enabled = true;

                this.SetEnabledState(!this.locked);

                this.SetCallbackHover(OnHover);
            }
        }

        private void OnHover(bool state)
        {
        }

        public void Unlock()
        {
            this.locked = false;
            this.button.enabled = true;
            this.button.interactable = true;

            // A null material restores the default look that Lock replaced with grayscale.
            this.SetMaterial(null);
            this.lockContainer.Hide();
            this.selectedImage.Show();

            this.SetInfo(this.info, this.generateType);
        }

        public void Lock()
        {
            this.locked = true;
            this.button.enabled = false;
            this.button.interactable = false;

            this.SetMaterial(this.grayscale);
            this.lockContainer.Show();
            this.selectedImage.Hide();

            this.SetInfo(this.info, this.generateType);
        }

        public void OnSelect()
        {
        }

        public void UpdateInfo(IProfile profile)
        {
            this.SetInfo(this.info, this.generateType);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            var profile = SocialUtils.GetActive().GetLocalProfile();
            // Subscribed on show and removed in OnHideEnd, so a purchase made while the button is
            // visible refreshes it.
            profile.AddCallback(CallbackEventType.HeroBought, UpdateInfo);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.RemoveCallback(CallbackEventType.HeroBought, UpdateInfo);
        }

        /// <summary>
        /// Overridden empty and without calling the base, so a race change leaves this button as it
        /// is.
        /// </summary>
        public override void OnRaceChanged(MW2.Database.IRaceInfo info)
        {
        }
    }
}
