/*
 * Fills a chest preview with its icon, a time value, and the gold and card ranges that the chest's
 * client id looks up in the chest and craft managers.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using static MW2.Managers.SocialPlatforms.ProfileChests;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Craft.StartChest.Components
{
    public class ChestComponent : WindowComponent
    {
        public ImageComponent icon;
        public TextComponent time;
        public TextComponent goldInChest;
        public TextComponent cardsInChest;
        public IconSize iconSize = IconSize.Normal;

        public void SetInfo(ILocalProfile profile, SlotChest profileChest)
        {
            var info = ChestsManager.GetItem(profileChest.clientId);
            var secondsRegular = profileChest.GetSeconds();

            this.icon.SetImage(info.GetIcon(this.iconSize));
            this.time.SetValue(secondsRegular);
            
            var goldRange = CraftManager.GetChestGoldRange(profileChest.clientId);
            // Placeholder {2} sits between min and max, so a range of 10 to 50 renders as "10",
            // the hyphen symbol, then "50".
            this.goldInChest.SetText(string.Format("{0}{2}{1}", goldRange.min, goldRange.max, TextComponent.GetHyphenSymbol()));
            var cardsRange = CraftManager.GetChestCardsRange(profileChest.clientId);
            this.cardsInChest.SetText(string.Format("{0}{2}{1}", cardsRange.min, cardsRange.max, TextComponent.GetHyphenSymbol()));
        }
    }
}
