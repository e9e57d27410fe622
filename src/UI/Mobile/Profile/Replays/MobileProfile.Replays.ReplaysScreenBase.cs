/*
 * Adds no members. It only places ReplaysScreen under ProfileContainer.
 */
using MW2.UI.Mobile.Components;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Profile.Replays
{
    public class ReplaysScreenBase : ProfileContainer
    {
        public ReplaysScreenBase() { }
    }
}
