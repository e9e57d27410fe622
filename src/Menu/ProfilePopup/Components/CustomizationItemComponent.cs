/*
 * Clickable customization entry whose image AvatarsManager sets from the item id and image type.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.Managers;
    using UnityEngine.UI.Windows.Components;

    public class CustomizationItemComponent : ButtonComponent
    {
        public virtual void SetInfo(int itemId, AvatarsManager.Type type)
        {
            AvatarsManager.SetImage(this, type, itemId);
        }
    }
}
