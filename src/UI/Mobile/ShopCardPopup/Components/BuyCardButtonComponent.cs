/*
 * Buy button for a number of cards. It shows the count as "x" followed by the number, and it shows
 * the price as its value. When immediately is set, value animation is switched off around SetValue
 * so the price jumps straight to the new amount, then it is switched back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Plugins.Services;

using MW2.Database;
using MW2.Managers;

namespace MW2.UI.Mobile.ShopCardPopup.Components {
    public class BuyCardButtonComponent : ButtonComponent {
        
        public TextComponent count;
        
        public void SetInfo(int count, int cost, bool immediately) {
            this.count.SetText(string.Format("x{0}", count));
            if (immediately == true) this.SetValueAnimate(false);
            this.SetValue(cost);
            if (immediately == true) this.SetValueAnimate(true);
        }
    }
}
