/*
 * Declares the empty base for the username screen, deriving from SocialContainer so that the
 * screen inherits container behaviour without adding members here.
 */
using MW2.Database;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;

namespace MW2.UI.Social.Username {
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using MW2.Extensions;
    using UnityEngine.UI.Windows.Plugins.Analytics;
    using UnityEngine.UI.Windows.Modules;
    using UnityEngine.UI.Windows.Plugins.Flow;

    public class UsernameScreenBase : MW2.UI.Social.SocialContainer {}

}
