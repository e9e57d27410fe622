/*
 * Avatars window that looks up a back button in the content layout during init and wires it to the
 * window's back behaviour. It does nothing else.
 */
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Profile.Avatars
{
    public class AvatarsScreen : AvatarsScreenBase
    {
        private ButtonComponent backButton;

        public AvatarsScreen() {  }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(LayoutTag.Content, out this.backButton);
            this.backButton.SetCallback(() => this.events.backButtonBehaviour.Call());
        }
    }
}
