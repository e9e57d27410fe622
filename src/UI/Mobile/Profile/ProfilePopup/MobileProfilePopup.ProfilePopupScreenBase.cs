/*
 * Adds no members or behaviour. It only sets ProfileContainer as the base of ProfilePopupScreen,
 * which inherits whatever that container and MobileContainer provide.
 */
using MW2.Managers;
using MW2.ServerApi;
using MW2.UI.Menu.Components;
using MW2.UI.Mobile.MainMenu.Components.Profile;
using MW2.UI.Mobile.Profile.Avatars;
using MW2.UI.Mobile.Profile.Replays;
using MW2.UI.Mobile.Profile.Statistics;
using MW2.UI.Social;
using MW2.UI.Social.Username;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile.ProfilePopup
{
    public class ProfilePopupScreenBase : ProfileContainer
    {
        public ProfilePopupScreenBase() {  }
    }
}
