/*
 * Fills a gem pack entry from a ProductGemsTO. It shows the best-price and most-popular badges
 * from the data's flags, the icon and title looked up by clientId in PurchasesManager, the cost
 * text from PurchasesManager.GetCost, and the gem amount. The component is itself the button, so
 * its click handler is set elsewhere.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Shop
{
    using JetBrains.Annotations;
    using MW2.Managers;
    using MW2.Database;
    using MW2.ServerApi;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;

    public class ShopGemsItemComponent : ButtonComponent
    {
        public IconSize iconSize = IconSize.Normal;
        public ImageComponent icon;
        public TextComponent value;
        public TextComponent description;
        public TextComponent price;
        public WindowComponent mostPopular;
        public WindowComponent bestPrice;

        public void SetInfo(ProductGemsTO data)
        {
            var info = PurchasesManager.GetInfo(data.clientId);

            this.bestPrice.ShowHide(data.bestPrice);
            this.mostPopular.ShowHide(data.mostPopular);
            this.icon.SetImage(info.GetIcon(this.iconSize));
            this.price.SetText(PurchasesManager.GetCost(data));
            this.description.SetText(info.title);
            this.value.SetValue(data.gemsValue);
        }
    }
}
