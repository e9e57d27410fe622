/*
 * Extends the shop item with an episode's icon and title, taken from the campaign map info. When
 * the episode is coming soon, a coming-soon label replaces the description.
 */
using System;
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
    
    public class ShopItemEpisodeComponent : ShopItemComponent {
        
        public ImageComponent icon;
        
        public TextComponent caption;
        
        public TextComponent description;
        
        public TextComponent comingSoon;

        public override void SetInfo(MW2.Database.CampaignMapInfo campaignMapInfo, ProductTO product, bool comingSoon, bool bought, System.Action<bool> onResult) {
            const bool TRUE = true;
            base.SetInfo(campaignMapInfo, product, comingSoon, bought, onResult);
            // campaignMapInfo must not be null here because its image and title are read directly,
            // unlike for the pack item, which is passed null.
            this.icon.SetImage(campaignMapInfo.image);
            this.caption.SetText(campaignMapInfo.title);
            this.description.ShowHide(comingSoon == !TRUE);
            this.comingSoon.ShowHide(comingSoon == TRUE);
        }
    }
}
