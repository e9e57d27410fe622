/*
 * Fills a chest offer: the icon and title from ChestsManager, the ranges of gold, cards, souls and
 * gems it can hold from CraftManager, and the price on its button. The caller attaches the
 * purchase action through SetCallback, which forwards it to the button. The icon and the four
 * content labels are optional and are skipped when unassigned, but the caption and button are
 * required.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Shop
{
    using System;
    using JetBrains.Annotations;
    using MW2.Database;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class ShopChestGemsItemComponent : WindowComponent
    {
        public IconSize iconSize = IconSize.Normal;
        public ImageComponent icon;
        public TextComponent caption;
        public TextComponent goldInside;
        public TextComponent cardsInside;
        public TextComponent soulsInside;
        public TextComponent gemsInside;
        public ButtonComponent button;

        public void SetInfo(ProfileShop.ChestItem data)
        {
            var chestItem = ChestsManager.GetItem(data.chestId);

            if (this.icon != null) this.icon.SetImage(chestItem.GetIcon(this.iconSize));
            this.caption.SetText(chestItem.title);
            if (this.goldInside != null)
            {
                var range = CraftManager.GetChestGoldRange(data.chestId);
                // min and max are arguments 0 and 1 and the hyphen is argument 2, so {0}{2}{1}
                // prints min, then the hyphen, then max. A range of 10 to 50 reads as 10, hyphen,
                // 50.
                this.goldInside.SetText(string.Format("{0}{2}{1}", range.min, range.max, TextComponent.GetHyphenSymbol()));
            }
            if (this.cardsInside != null)
            {
                var range = CraftManager.GetChestCardsRange(data.chestId);
                this.cardsInside.SetText(string.Format("{0}{2}{1}", range.min, range.max, TextComponent.GetHyphenSymbol()));
            }
            if (this.soulsInside != null)
            {
                var range = CraftManager.GetChestSoulsRange(data.chestId);
                this.soulsInside.SetText(string.Format("{0}{2}{1}", range.min, range.max, TextComponent.GetHyphenSymbol()));
            }
            if (this.gemsInside != null)
            {
                var range = CraftManager.GetChestGemsRange(data.chestId);
                this.gemsInside.SetText(string.Format("{0}{2}{1}", range.min, range.max, TextComponent.GetHyphenSymbol()));
            }
            // The button shows the chest's price as a value rather than as preformatted text.
            this.button.SetValue(data.price);
        }

        public void SetCallback(Action callback)
        {
            this.button.SetCallback(callback);
        }
    }
}
