/*
 * Border choice item that draws the local profile's current avatar inside it as well as its own
 * border image, so each border is previewed with that avatar.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using UnityEngine;
    using UnityEngine.UI.Windows.Components;

    public class CustomizationItemAvatarBorderComponent : CustomizationItemComponent
    {
        public ImageComponent avatar;

        public override void SetInfo(int itemId, AvatarsManager.Type type)
        {
            base.SetInfo(itemId, type);

            if (this.avatar != null)
            {
                AvatarsManager.SetImage(this.avatar, AvatarsManager.Type.Image, SocialUtils.GetActive().GetLocalProfile().avatarIndex);
            }
        }
    }
}
