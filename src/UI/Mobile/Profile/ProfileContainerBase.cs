/*
 * An empty class between MobileContainer and ProfileContainer. It adds no members or behaviour.
 */
using MW2.Managers;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile
{
    public class ProfileContainerBase : MobileContainer
    {
        public ProfileContainerBase() {  }
    }
}
