// Stand-in for the window framework (UnityEngine.UI.Windows): service managers (settings, services, start-up) and the analytics, A/B testing and ads services.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.UI.Windows.Plugins.Services {

    using Action = System.Action;

    /// <summary>One configured service (its name and key).</summary>
    [Serializable]
    public class ServiceItem {

        public string serviceName;
        public string authKey;

    }

    /// <summary>Settings of a service manager: the configured services.</summary>
    public class ServiceSettings : ScriptableObject {

        public virtual void AddService(ServiceItem item) { }

        public virtual List<ServiceItem> GetItems() {

            return new List<ServiceItem>();

        }

    }

    /// <summary>A service run by a manager (a component on the manager's object).</summary>
    public class ServiceBase : MonoBehaviour {

        public bool isActive;

        public virtual string GetServiceName() { return this.GetType().Name; }
        public virtual string GetAuthKey(ServiceItem item) { return (item != null ? item.authKey : null); }
        public virtual bool IsSupported() { return true; }
        public virtual bool IsConnected() { return this.isActive; }

        public virtual IEnumerator<byte> Auth(string key, ServiceItem serviceItem) {

            yield return 0;

        }

        public virtual void OnApplicationPause(bool paused) { }

    }

    /// <summary>
    /// A service manager (one object per type, made on first use). Its settings are the ServiceSettings
    /// asset at "MW2.Modules/&lt;Name&gt;/&lt;Name&gt;Settings" (loaded through WindowSystemResources, so the
    /// game's own load of that path gives the same object); its services are the ServiceBase components
    /// on its object. Initialize authenticates each supported service that has a settings item.
    /// </summary>
    public class ServiceManager<T> : MonoBehaviour where T : ServiceManager<T> {

        private static T instance;
        public ServiceSettings settings;
        [NonSerialized] private bool initialized;

        public static T GetInstance() {

            if (instance == null) {

                var go = new GameObject(typeof(T).Name);
                instance = go.AddComponent<T>();
                instance.settings = WindowSystemResources.Load<ServiceSettings>(instance.GetSettingsPath());

            }

            return instance;

        }

        protected virtual string GetSettingsPath() {

            var name = typeof(T).Name.Replace("System", string.Empty);
            return string.Format("MW2.Modules/{0}/{0}Settings", name);

        }

        public static IEnumerator Initialize(Action callback) {

            var manager = GetInstance();
            if (manager.initialized == false) {

                manager.initialized = true;
                var items = (manager.settings != null ? manager.settings.GetItems() : new List<ServiceItem>());
                foreach (var service in manager.GetComponents<ServiceBase>()) {

                    if (service.IsSupported() == false) continue;
                    var item = items.Find(x => x != null && x.serviceName == service.GetServiceName());
                    if (item == null) continue;
                    var auth = service.Auth(service.GetAuthKey(item), item);
                    while (auth.MoveNext() == true) yield return null;
                    service.isActive = true;

                }
                yield return manager.OnInitialize();

            }

            if (callback != null) callback();

        }

        public static IEnumerator InitializeLate(Action callback) {

            yield return GetInstance().OnInitializeLate();
            if (callback != null) callback();

        }

        public static void InitializeAsync(Action callback) {

            GetInstance().StartCoroutine(Initialize(callback));

        }

        public static void InitializeLateAsync() {

            GetInstance().StartCoroutine(InitializeLate(null));

        }

        protected virtual IEnumerator OnInitialize() { yield break; }

        protected virtual IEnumerator OnInitializeLate() { yield break; }

        public static void ForEachService<TService>(Action<TService> action) where TService : ServiceBase {

            foreach (var service in GetInstance().GetComponents<TService>()) action(service);

        }

        /// <summary>The active services of the manager.</summary>
        internal static List<ServiceBase> GetActiveServices() {

            var result = new List<ServiceBase>(GetInstance().GetComponents<ServiceBase>());
            result.RemoveAll(x => x.isActive == false);
            return result;

        }

    }

}

namespace UnityEngine.UI.Windows.Plugins.Analytics {

    using Action = System.Action;

    using UnityEngine.UI.Windows.Plugins.Services;

    /// <summary>An analytics service: receives the events (the base sends nothing).</summary>
    public class AnalyticsService : ServiceBase {

        [NonSerialized] protected string userId;

        public virtual IEnumerator<byte> SetUserId(long id) { return this.SetUserId(id.ToString()); }

        public virtual IEnumerator<byte> SetUserId(string id) {

            this.userId = id;
            yield return 0;

        }

        public virtual IEnumerator<byte> OnEvent(int screenId, string group1, string group2, string group3, int weight = 1) { yield return 0; }
        public virtual IEnumerator<byte> OnEvent(string eventName, string group1, string group2, string group3, int weight = 1) { yield return 0; }
        public virtual IEnumerator<byte> OnScreenTransition(int index, int screenId, int toScreenId, bool popup) { yield return 0; }
        public virtual IEnumerator<byte> OnTransaction(int screenId, string productId, decimal price, string currency, string receipt, string signature) { yield return 0; }
        public virtual IEnumerator<byte> OnTransaction(string eventName, string productId, decimal price, string currency, string receipt, string signature) { yield return 0; }
        public virtual IEnumerator<byte> OnScreenPoint(int screenId, int screenWidth, int screenHeight, byte tag, float x, float y) { yield return 0; }

    }

    /// <summary>Analytics: every event is logged and handed to the active analytics services.</summary>
    public class Analytics : ServiceManager<Analytics> {

        public static void SendEvent(string category, string action, string label = null, string details = null, int value = 1) {

            Debug.Log(string.Format("[Analytics] {0} / {1} / {2} / {3} / {4}", category, action, label, details, value));
            Each(x => x.OnEvent(category, action, label, details, value));

        }

        public static void SendEvent(int screenId, string group1, string group2) {

            Debug.Log(string.Format("[Analytics] screen {0} / {1} / {2}", screenId, group1, group2));
            Each(x => x.OnEvent(screenId, group1, group2, null, 1));

        }

        public static void SendTransaction(int screenId, string productId, decimal price, string currency, string receipt, string signature) {

            Debug.Log(string.Format("[Analytics] transaction screen {0}: {1} {2} {3}", screenId, productId, price, currency));
            Each(x => x.OnTransaction(screenId, productId, price, currency, receipt, signature));

        }

        public static void SendBugReport(string text, string version) {

            Debug.Log(string.Format("[Analytics] bug report ({0}): {1}", version, text));
            Each(x => x.OnEvent("BugReport", version, text, null, 1));

        }

        public static void SendLoadingProgress(string text, string date, string version) {

            Debug.Log(string.Format("[Analytics] loading progress ({0}, {1}): {2}", version, date, text));
            Each(x => x.OnEvent("LoadingProgress", version, date, text, 1));

        }

        private static void Each(Func<AnalyticsService, IEnumerator<byte>> send) {

            var manager = GetInstance();
            foreach (var service in GetActiveServices()) {

                var analytics = service as AnalyticsService;
                if (analytics != null) manager.StartCoroutine(send(analytics));

            }

        }

    }

}

namespace UnityEngine.UI.Windows.Plugins.Analytics.Services {

    using Action = System.Action;

    /// <summary>The analytics service of the framework's own server (its host is set by the game).</summary>
    public class UIWService : AnalyticsService {

        public string host;

    }

}

namespace UnityEngine.UI.Windows.Plugins.ABTesting {

    using Action = System.Action;

    using UnityEngine.UI.Windows.Plugins.Services;

    /// <summary>A/B testing: its services are run like the other managers' (none answers headless).</summary>
    public class ABTesting : ServiceManager<ABTesting> { }

}

namespace UnityEngine.UI.Windows.Plugins.ABTesting.Services {

    using Action = System.Action;

    public class UIWService : UnityEngine.UI.Windows.Plugins.Services.ServiceBase {

        public string host;

    }

}

namespace UnityEngine.UI.Windows.Plugins.Ads {

    using Action = System.Action;

    using UnityEngine.UI.Windows.Plugins.Services;

    [Serializable]
    public class AdsServiceItem : ServiceItem {

        public string iosKey;
        public string androidKey;
        public bool testMode;

    }

    public class AdsSettings : ServiceSettings {

        public List<AdsServiceItem> items = new List<AdsServiceItem>();

        public override void AddService(ServiceItem item) {

            var ads = item as AdsServiceItem;
            if (ads != null) this.items.Add(ads);

        }

        public override List<ServiceItem> GetItems() {

            return this.items.ConvertAll(x => (ServiceItem)x);

        }

    }

    /// <summary>Ads: no ad is ever available (CanShow is false; Show reports failure).</summary>
    public class Ads : ServiceManager<Ads> {

        public static bool CanShow() {

            return false;

        }

        public static void Show(string placement, Dictionary<string, object> options, Action onFinished, Action onSkipped, Action onFailed) {

            Debug.Log("[Ads] no ad available for " + placement);
            if (onFailed != null) onFailed();

        }

    }

}
