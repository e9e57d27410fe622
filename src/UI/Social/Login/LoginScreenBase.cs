using MW2.Database;
using MW2.Database.Managers;
using MW2.Database.Testing;
using MW2.Managers;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.SpriteAnimations;
using MW2.ServerApi;
using MW2.UI.Menu.Components.Layout1Column;
using UnityEngine.UI.Windows.Plugins.Services.Video;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Composite;
using UnityEngine.UI.Windows.Events.Templates;

namespace MW2.UI.Social.Login
{
    using MW2.Game;

    /// <summary>
    /// Empty base type for the login screen, derived from SocialContainer.
    /// </summary>
    public partial class LoginScreenBase : SocialContainer
    {
        
    }
}
