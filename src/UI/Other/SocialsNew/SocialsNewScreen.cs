/*
 * Screen hosting the socials editor; on init it takes the layout's close button and routes its
 * clicks to the back-button behaviour.
 */
namespace MW2.UI.Other.SocialsNew
{
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class SocialsNewScreen : SocialsNewScreenBase
    {
        private ButtonComponent closeButton;

        public override void OnInit()
        {
            base.OnInit();
            this.GetLayoutComponent(out this.closeButton);
            this.closeButton.SetCallback(this.events.backButtonBehaviour.Call);
        }
    }
}
