/*
 * Screen for a chest slot that offers three actions: a normal open, an open for gems, and a video.
 * The caller passes the slot and one callback per action, and the buttons only invoke those
 * callbacks. On each show the buttons are enabled and the content is refreshed, and a
 * ChestsTimeChanged callback on the local profile keeps it current until hide. The screen hides
 * itself once the slot reports ready.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using static MW2.Managers.SocialPlatforms.ProfileChests;
using MW2.UI.Mobile.Craft.StartChest.Components;
using MW2.UI.Mobile.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Ads;

namespace MW2.UI.Mobile.Craft.StartChest
{
    public class StartChestScreen : StartChestScreenBase
    {
        private WindowLayoutElement openButtonContainer;
        private WindowLayoutElement openButtonByGemsContainer;
        private WindowLayoutElement videoButtonContainer;
        /// <summary>
        /// Public, but assigned from the layout in OnInit.
        /// </summary>
        public ButtonComponent openButton;
        public CostButtonComponent openButtonByGems;
        private ButtonComponent videoButton;
        private ButtonComponent header;
        private ChestComponent chestContent;
        /// <summary>
        /// Passed in by OnParametersPass; SetInfo and UpdateButtons expect it to be set before the
        /// screen is shown.
        /// </summary>
        private SlotChest profileChest;
        private Action onOpen;
        private Action onOpenByGems;
        private Action onVideoPlay;
        
        public void OnParametersPass(SlotChest profileChest, Action onOpen, Action onOpenByGems, Action onVideoPlay)
        {
            this.profileChest = profileChest;
            this.onOpen = onOpen;
            this.onOpenByGems = onOpenByGems;
            this.onVideoPlay = onVideoPlay;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.chestContent);
            this.GetLayoutComponent(out this.openButton, LayoutTag.Tag5);
            this.GetLayoutComponent(out this.openButtonByGems, LayoutTag.Tag6);
            this.GetLayoutComponent(out this.videoButton, LayoutTag.Tag8);
            this.GetLayoutComponent(out this.header, LayoutTag.Tag7);
            
            // The header button triggers the window's back-button behaviour.
            this.header.SetCallback(this.events.backButtonBehaviour.Call);
            this.videoButtonContainer = this.GetLayoutContainer(LayoutTag.Tag8);
            this.openButtonContainer = this.GetLayoutContainer(LayoutTag.Tag5);
            this.openButtonByGemsContainer = this.GetLayoutContainer(LayoutTag.Tag6);

            // Kept hidden at start so that UpdateButtons alone decides which buttons appear.
            this.openButtonContainer.showOnStart = false;
            this.openButtonByGemsContainer.showOnStart = false;
            this.videoButtonContainer.showOnStart = false;
            
            this.videoButton.SetCallback(this.DoVideoPlay);
            this.openButton.SetCallback(this.DoOpen);
            this.openButtonByGems.SetCallback(this.DoOpenByGems);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            // Buttons are enabled again on every show, whatever state a previous showing left them
            // in.
            this.SetEnabled();
            this.UpdateAll();

            // Registered on show and removed in OnHideBegin, so the profile holds the callback
            // only while the screen is visible.
            this.RegisterEvents();
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            this.UnregisterEvents();
        }

        public void RegisterEvents()
        {
            var localProfile = SocialUtils.GetActive().GetLocalProfile();
            // SetInfo serves as the callback, so each chest time change re-reads the title, time
            // and buttons.
            localProfile.AddCallback(CallbackEventType.ChestsTimeChanged, this.SetInfo);
        }

        public void UnregisterEvents()
        {
            var localProfile = SocialUtils.GetActive().GetLocalProfile();
            localProfile.RemoveCallback(CallbackEventType.ChestsTimeChanged, this.SetInfo);
        }
        
        public void UpdateAll()
        {
            this.SetInfo(SocialUtils.GetActive().GetLocalProfile());
        }
        
        public void SetInfo(IProfile profile)
        {
            var info = ChestsManager.GetItem(this.profileChest.clientId);
            
            this.header.SetText(info.title);

            this.UpdateTime(profile);
            this.UpdateButtons(profile);
            
            // Once the chest is ready the screen closes itself, including when this happens
            // through the time-changed callback.
            if (this.profileChest.ready) this.Hide();
        }

        public void UpdateButtons(IProfile profile)
        {
            const bool checkNetwork = true;
            var localProfile = profile as ILocalProfile;
            
            // A plain open is offered only when this slot has not started and no other slot is
            // opening.
            if (this.profileChest.started == true || localProfile.chests.IsOtherSlotOpening(this.profileChest) == true) this.openButtonContainer.Hide();
            else this.openButtonContainer.Show();

            // Opening for gems is always offered.
            this.openButtonByGemsContainer.Show();
            // The video button appears only for a started chest, and only when Ads.CanShow()
            // returns true.
            this.videoButtonContainer.ShowHide(this.profileChest.started == true && Ads.CanShow() == checkNetwork);

            var secondsRegular = this.profileChest.GetSeconds();
            // The gem price is computed from the slot's seconds, so it is recalculated on each
            // refresh.
            this.openButtonByGems.SetInfo(Math.SecondsToGems(secondsRegular));
        }

        public void UpdateTime(IProfile profile)
        {
            this.chestContent.SetInfo(profile as ILocalProfile, this.profileChest);
        }

        public void SetEnabled()
        {
            this.openButton.SetEnabled();
            this.openButtonByGems.SetEnabled();
            this.videoButton.SetEnabled();
        }

        public void SetDisabled()
        {
            this.openButton.SetDisabled();
            this.openButtonByGems.SetDisabled();
            this.videoButton.SetDisabled();
        }

        public void DoOpen()
        {
            this.onOpen?.Invoke();
        }

        public void DoOpenByGems()
        {
            this.onOpenByGems?.Invoke();
        }

        public void DoVideoPlay()
        {
            this.onVideoPlay?.Invoke();
        }
    }
}
