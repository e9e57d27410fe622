/*
 * Shows the player's name, avatar, experience and a new-news badge on the profile tab button, and
 * switches its look when the tab becomes the selected one. Subscriptions to name, experience,
 * avatar, avatar-border and news changes are made on show begin and removed on hide end. Each show
 * resets the tab to its deselected look and pulls all values at once, because the callbacks only
 * report later changes.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.MainMenu.Components.Profile;

namespace MW2.UI.Mobile.MainMenu.Components
{
    public class TabProfileComponent : DefaultButtonComponent, ITabComponent
    {
        public CanvasGroup canvasGroup;
        public WindowComponent userInfo;
        public WindowComponent textInfo;
        public LinkerComponent avatarLinker;
        /// <summary>
        /// Resolved from avatarLinker on each show; it must be set before UpdateAvatar runs.
        /// </summary>
        MW2.UI.Menu.Components.ProfileAvatarComponent avatar;
        public TextComponent username;
        public ProfileExperienceComponent profileExperience;
        public ImageComponent newNews;

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            (this as ITabComponent).OnDeselect();
            // Done before UpdateInfo below, which reads the avatar.
            avatarLinker.Get(ref avatar);
            RegisterEvents();
            UpdateInfo(SocialUtils.GetActive().GetLocalProfile(ReservedProfileId.Local));
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();
            UnregisterEvents();
        }

        public void RegisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile(ReservedProfileId.Local);
            profile.AddCallback(CallbackEventType.NameChanged, UpdateName);
            profile.AddCallback(CallbackEventType.ExperienceChanged, UpdateExperience);
            profile.AddCallback(CallbackEventType.AvatarChanged, UpdateAvatar);
            // A border change redraws the whole avatar through the same handler.
            profile.AddCallback(CallbackEventType.AvatarBorderChanged, UpdateAvatar);

            NewsManager.RegisterForNew(UpdateNews);
        }

        public void UnregisterEvents()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile(ReservedProfileId.Local);
            profile.RemoveCallback(CallbackEventType.NameChanged, UpdateName);
            profile.RemoveCallback(CallbackEventType.ExperienceChanged, UpdateExperience);
            profile.RemoveCallback(CallbackEventType.AvatarChanged, UpdateAvatar);
            profile.RemoveCallback(CallbackEventType.AvatarBorderChanged, UpdateAvatar);

            NewsManager.UnregisterForNew(UpdateNews);
        }

        void ITabComponent.OnSelect()
        {
            // While selected, the tab cannot be tapped again and shows its text label instead of
            // the user info.
            canvasGroup.interactable = false;
            userInfo.Hide();
            textInfo.Show();
        }

        void ITabComponent.OnDeselect()
        {
            canvasGroup.interactable = true;
            userInfo.Show();
            textInfo.Hide();
        }

        public void UpdateNews(bool hasNew)
        {
            newNews.ShowHide(hasNew);
        }

        public void UpdateInfo(IProfile profile)
        {
            UpdateName(profile);
            UpdateAvatar(profile);
            UpdateExperience(profile);
            // The news state comes from the news manager, not from the profile passed in.
            UpdateNews(NewsManager.HasNew());
        }

        public void UpdateName(IProfile profile)
        {
            username.SetText(profile.userName);
        }

        public void UpdateAvatar(IProfile profile)
        {
            avatar.SetInfo(profile, false);
        }

        public void UpdateExperience(IProfile profile)
        {
            profileExperience.SetInfo(profile);
        }
    }
}
