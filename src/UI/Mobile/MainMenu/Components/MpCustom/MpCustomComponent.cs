/*
 * Sets up the carousel page that lets the player host a custom multiplayer game. On init the
 * create button is resolved through its linker and wired so that a tap opens the custom game popup
 * with the host client type. The selection overrides only forward to the base class.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Managers;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.Multiplayer.CustomPopup;
using MW2.UI.Menu;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Mobile.MainMenu.Components.MpCustom
{
    public class MpCustomComponent : CarouselItemComponentBase
    {
        public LinkerComponent createCustomButtonLinker;
        ButtonComponent createCustomButton;

        public override void OnElementSelected(int index)
        {
            base.OnElementSelected(index);           
        }

        public override void OnElementDeselected(int index)
        {
            base.OnElementDeselected(index);
        }

        public override void OnInit()
        {
            base.OnInit();
            // Must run before SetCallback below, since it assigns createCustomButton.
            createCustomButtonLinker.Get(ref createCustomButton);
            createCustomButton.SetCallback(DoCreateCustom);
        }

        public void DoCreateCustom()
        {
            WindowSystem.Show<CustomPopupScreen>(delegate (CustomPopupScreen x)
            {
                x.OnParametersPass(MultiplayerCustomTab.ClientType.Host);
            });
        }
    }
}
