/*
 * Guest login screen adding nothing to GuestLoginScreenBase; all behaviour comes from the base and
 * its SocialContainer ancestor.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;


namespace MW2.UI.Social.GuestLogin
{
    using MW2.UI.Social.Login;

    public class GuestLoginScreen : GuestLoginScreenBase
    {
        
    }
}
