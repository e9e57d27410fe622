/*
 * Shows a no-connection screen in one of two looks, chosen by the locked flag passed in before
 * showing: the Tag2 container when locked, the Tag3 icon container otherwise.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.NoInternet
{
    public class NoInternetScreen : NoInternetScreenBase
    {
        private WindowLayoutElement lockedContainer;
        private WindowLayoutElement iconContainer;

        private bool locked;

        public void OnParametersPass(bool locked)
        {
            this.locked = locked;
        }

        public override void OnInit()
        {
            base.OnInit();
            this.lockedContainer = this.GetLayoutContainer(LayoutTag.Tag2);
            this.iconContainer = this.GetLayoutContainer(LayoutTag.Tag3);
        }

        public override void OnShowBegin()
        {
            const bool TRUE = true;
            
            base.OnShowBegin();
            // Comparing with the TRUE constant is the same as testing locked, so exactly one of
            // the two containers is visible.
            this.lockedContainer.ShowHide(this.locked == TRUE);
            this.iconContainer.ShowHide(!this.locked);
        }
    }
}
