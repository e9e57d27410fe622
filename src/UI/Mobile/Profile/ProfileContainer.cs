/*
 * Adds nothing to ProfileContainerBase. The profile screens shown here all derive from it.
 */
using MW2.Managers;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile
{
    public class ProfileContainer : ProfileContainerBase
    {
        public ProfileContainer() {  }
    }
}
