/*
 * Empty class the craft screens derive from; all its behaviour comes from CraftContainerBase and
 * MobileContainer.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using MW2.UI.Mobile.ShopBuyGold;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Craft {
    public class CraftContainer : CraftContainerBase {}
}
