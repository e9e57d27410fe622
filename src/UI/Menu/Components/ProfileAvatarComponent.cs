/*
 * Displays a profile's avatar and border images, loading each through AvatarsManager only when its
 * index differs from the last one applied. SetInfo with a profile also sets editing, so the canvas
 * group takes input only when editable.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Menu.Components
{
    public class ProfileAvatarComponent : ButtonComponent
    {
        public ImageComponent border;
        public ImageComponent avatar;
        public WindowComponent editableIcon;
        public CanvasGroup canvasGroup;

        private IProfile profile;
        /// <summary>
        /// Starting at -1 makes the first call with any other index load the image; for example,
        /// calling UpdateAvatarImage(3) twice loads it once.
        /// </summary>
        private int lastAvatarId = -1;
        private int lastAvatarBorderId = -1;

        public void SetInfo(IProfile profile, bool editable = false)
        {
            this.profile = profile;

            this.SetInfo(this.profile.avatarIndex, this.profile.avatarBorderIndex);
            if (this.editableIcon != null) this.editableIcon.ShowHide(editable);
            // With editable false, interactable and blocksRaycasts are both off, so the avatar
            // ignores clicks and lets raycasts pass through it.
            this.canvasGroup.interactable = editable;
            this.canvasGroup.blocksRaycasts = editable;
        }

        /// <summary>
        /// These profile-change handlers read the current index, and the cache turns a repeated
        /// value into a no-op.
        /// </summary>
        private void OnAvatarChanged(IProfile profile)
        {
            this.UpdateAvatarImage(profile.avatarIndex);
        }

        private void OnAvatarBorderChanged(IProfile profile)
        {
            this.UpdateAvatarBorder(profile.avatarBorderIndex);
        }

        public void SetInfo(int avatarId, int borderId)
        {
            this.UpdateAvatarImage(avatarId);
            this.UpdateAvatarBorder(borderId);
        }

        public void UpdateAvatarImage(int avatarId)
        {
            if (this.lastAvatarId != avatarId)
            {
                this.lastAvatarId = avatarId;
                AvatarsManager.SetImage(this.avatar, AvatarsManager.Type.Avatar, avatarId);
            }
        }

        public void UpdateAvatarBorder(int borderId)
        {
            if (this.lastAvatarBorderId != borderId)
            {
                this.lastAvatarBorderId = borderId;
                AvatarsManager.SetImage(this.border, AvatarsManager.Type.Border, borderId);
            }
        }
    }
}
