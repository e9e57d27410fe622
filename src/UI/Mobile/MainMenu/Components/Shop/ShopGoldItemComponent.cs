/*
 * Fills a gold pack offer with the icon and title looked up by clientId in PurchasesManager and
 * the gold amount. The price goes on a separate button, whose click handler the caller sets
 * through SetCallback.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Shop
{
    using System;
    using JetBrains.Annotations;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.Database;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;

    public class ShopGoldItemComponent : WindowComponent
    {
        public IconSize iconSize = IconSize.Normal;
        public ImageComponent icon;
        public TextComponent value;
        public TextComponent description;
        public ButtonComponent button;

        public void SetInfo(ProfileShop.GoldItem data)
        {
            var info = PurchasesManager.GetInfo(data.clientId);

            this.icon.SetImage(info.GetIcon(this.iconSize));
            this.description.SetText(info.title);
            this.value.SetValue(data.gold);
            // Price and gold are both set as values on their components, not formatted here.
            this.button.SetValue(data.price);
        }

        public void SetCallback(Action callback)
        {
            this.button.SetCallback(callback);
        }
    }
}
