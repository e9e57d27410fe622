/*
 * Shop item for the campaign pack. It adds caption and description fields but keeps the base
 * SetInfo, so no code here sets those texts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Plugins.Services;

namespace MW2.UI.Mobile.ShopCampaign.Components {
    using MW2.Managers;
    using MW2.Database;
    using MW2.ServerApi;
    
    public class ShopItemPackComponent : ShopItemComponent {
        
        public TextComponent caption;
        
        public TextComponent description;
    }
}
