using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.ServerApi;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Social.Login
{

    /// <summary>
    /// Empty base type for the login screen, derived from SocialContainer.
    /// </summary>
    public partial class LoginScreenBase : SocialContainer
    {
        
    }
}
