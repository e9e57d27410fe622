/*
 * Lets the local player pick an avatar and an avatar border from two lists bound to the editable
 * local profile. Showing binds both lists, redraws them and subscribes to avatar and border
 * changes on the local profile; hiding removes the same handlers. A pick in either list writes the
 * new index back through the profile's setter, and each change event rebinds the lists.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.UI.Components;
    using MW2.UI.Other.AvatarsShop;
    using System;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class CustomizationComponent : WindowComponent
    {
        public UserInfoComponent userInfo;

        public CustomizationListComponent avatars;
        public CustomizationListComponent avatarBorders;

        /// <summary>
        /// The default navigation target is the first avatar item.
        /// </summary>
        public IWindowNavigation GetNavigationDefault()
        {
            return this.avatars.GetItem<IWindowNavigation>(0);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.SetInfo(SocialUtils.GetActive().GetLocalProfileForEdit());

            // SetInfo only stores data in the lists, so these redraws are what build the items.
            this.avatars.Redraw();
            this.avatarBorders.Redraw();

            SocialUtils.GetActive().GetLocalProfile().AddCallback(CallbackEventType.AvatarChanged, this.OnAvatarChanged);
            SocialUtils.GetActive().GetLocalProfile().AddCallback(CallbackEventType.AvatarBorderChanged, this.OnAvatarBorderChanged);
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            // Removes exactly the handlers added in OnShowBegin, so a hidden popup gets no change
            // events from them.
            SocialUtils.GetActive().GetLocalProfile().RemoveCallback(CallbackEventType.AvatarChanged, this.OnAvatarChanged);
            SocialUtils.GetActive().GetLocalProfile().RemoveCallback(CallbackEventType.AvatarBorderChanged, this.OnAvatarBorderChanged);
        }

        private void OnAvatarChanged(IProfile profile)
        {
            this.SetInfo(profile as LocalProfile);

            // Border items also draw the current avatar, so they are redrawn after an avatar
            // change; the avatars list updates its own selection in OnSelect.
            this.avatarBorders.Redraw();
        }

        private void OnAvatarBorderChanged(IProfile profile)
        {
            this.SetInfo(profile as LocalProfile);

            this.avatarBorders.Redraw();
        }

        public void SetInfo(LocalProfile editableProfile)
        {
            if (this.userInfo != null)
            {
                this.userInfo.SetInfo(editableProfile);
            }

            this.avatars.SetInfo(editableProfile.availableAvatars, editableProfile.avatarIndex,
                (item, id) => {
                    item.SetInfo(id, AvatarsManager.Type.Image);
                },
                (newId) => {
                    editableProfile.SetAvatarIndex(newId);
                }
            );
            this.avatarBorders.SetInfo(editableProfile.availableAvatarBorders, editableProfile.avatarBorderIndex,
                (item, id) => {
                    item.SetInfo(id, AvatarsManager.Type.Border);
                },
                (newId) => {
                    editableProfile.SetAvatarBorderIndex(newId);
                }
            );
        }
    }
}
