using ME2.Extensions;
using MW2.Companion.Backend;
using MW2.Companion.Backend.Mailbox;
using MW2.Companion.Backend.Routers;
using MW2.Companion.ObjectParsing;
using MW2.Database;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;

namespace MW2.UI.Social.Username {
    using MW2.Backend.Encrypted;
    using ME.WebAPI;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.Events;
    using ME2.Backend.WebAPI;
    using UnityEngine.EventSystems;
    using MW2.Menu.Generics;
    using MW2.Menu.Profile.Components;
    using MW2.Menu.Profile.Components.EditAvatar;
    using MW2.Extensions;
    using MW2.Modules.Language;
    using MW2.Multiplayer.Core;
    using UnityEngine.UI.Windows.Plugins.Analytics;
    using UnityEngine.UI.Windows.Modules;
    using MW2.Menu.Options.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;

    /// <summary>
    /// Inherits everything from SocialContainer and adds no members.
    /// </summary>
    public class UsernameScreenBase : MW2.UI.Social.SocialContainer {}

}
