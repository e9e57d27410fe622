/*
 * Adds no members. It only places AvatarsScreen under ProfileContainer.
 */
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile.Avatars
{
    public class AvatarsScreenBase : ProfileContainer
    {
        public AvatarsScreenBase() {  }
    }
}
