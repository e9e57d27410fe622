/*
 * Shows a localized hint text passed in as a parameter, and starts hiding as soon as the show
 * transition ends.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Hint
{
    public class HintScreen : HintScreenBase
    {
        private TextComponent textComponent;
        private LocalizationKey keyText;

        public void OnParametersPass(LocalizationKey keyText)
        {
            this.keyText = keyText;
        }
        
        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.textComponent);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            // The text is set before the show transition, so it is visible while the screen
            // appears.
            this.textComponent.SetText(this.keyText);
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();
            
            // The hint is visible only through its show and hide transitions.
            this.Hide();
        }
    }
}
