/*
 * Empty SocialContainer subclass used as GuestLoginScreen's base; it declares no members and
 * overrides nothing.
 */
namespace MW2.UI.Social.GuestLogin
{
    using MW2.Database;
    using MW2.Database.Managers;
    using MW2.Managers;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Events;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;


    public class GuestLoginScreenBase : SocialContainer
    {
    }
}
