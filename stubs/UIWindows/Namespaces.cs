// Stand-in for the window framework (UnityEngine.UI.Windows): namespaces the game imports (or aliases) that hold
// nothing it uses. Each holds one internal marker so the namespace exists; none may be a type (a type named
// Screen or Action would clash with UnityEngine.Screen and System.Action where the game imports both).

namespace UnityEngine.UI.Windows.Animations.Movements { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Audio.Data { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.BaseObject { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Components.ComponentBase { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Components.ListGenerator { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Components.Loaders { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Components.Other { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Composite { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Events.Templates { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Extensions.Components { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Extensions.Net { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Achievements { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Ads.Events { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Assets { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Audio { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Flow.AdditionalData { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Localization.Backends { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Localization.Localization { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Localization.Masters { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Localization.Platforms { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Log { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Notifications { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.OptimizedScroll { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.PlayerPrefsStream { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Ratings { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Save { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Services.FacebookService { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Services.Locking { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Services.ModalManager { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Services.PopupService { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Services.RewardService { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Services.Video { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.SpriteAnimations { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.StoreService { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Timer { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.Tween { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Plugins.ValueOverride { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Protocols { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Screen { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.ToolTips { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Transitions { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Utilities { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Utilities.Editor { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Utilities.Extensions { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.Utilities.StateMachine { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.WidgetControllers.Extensions { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Windows.WindowComponents { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Action { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Tooltips { internal static class NamespaceMarker { } }
namespace UnityEngine.UIWindows { internal static class NamespaceMarker { } }

namespace UnityEngine.UI.Windows.UserInfo {

    /// <summary>The player the framework's services report for (set by the game).</summary>
    public class User {

        public static readonly User instance = new User();

        public long id;
        public string id2;
        public string customParameter;
        public string version;

    }

}
