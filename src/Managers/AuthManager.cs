/*
 * Generic base for managers that sign in through Unity's Social API. Initialize marks the
 * singleton initialized, hooks application focus and chains to the base manager, while
 * Authenticate forwards to whatever platform is set as Social.Active. Subclasses install that
 * platform before calling base.Initialize. LateUpdate ticks the active IPlatform every frame, and
 * regaining focus asks it to recheck sessions.
 */
using System.Collections.Generic;

namespace MW2.Managers {
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityEngine.SocialPlatforms;
    using SocialPlatforms;
    using UnityEngine.UI.Windows.Plugins.Flow;

    public abstract class AuthManager<T> : BaseManager<T> where T : IManager {

        private bool _initialized;
        
        protected AuthManager() : base() {}

        /// <summary>
        /// Returns false when no instance is registered, rather than reading the flag from a
        /// missing instance.
        /// </summary>
        public static bool initialized {
            get {
                if (AuthManager<T>.IsRegistered() == false) return false;
                // The cast goes through object because T is only constrained to IManager.
                return ((AuthManager<T>)(object)AuthManager<T>.instance)._initialized;
            }
        }
        
        public override System.Collections.IEnumerator Initialize(System.Action callback) {

            AuthManager<T>.SetInitialized();
            UnityAPIManager.onApplicationFocus.AddListener(this.OnApplicationFocusEvent);
            return base.Initialize(callback);
            
        }

        public virtual void Authenticate(System.Action<bool> onResponse) {

            Social.Active.Authenticate(Social.Active.localUser, (bool result) => {

                onResponse?.Invoke(result);

            });

        }
        
        public static void SetInitialized() {

            ((AuthManager<T>)(object)AuthManager<T>.instance)._initialized = true;

        }

        public static bool IsLoggedOn() {

            return Social.localUser.authenticated;

        }

        public void LateUpdate() {

            var platform = SocialUtils.GetActive();
            platform?.Update();

        }

        public void OnApplicationFocusEvent(bool state) {

            if (state == false) return;

            var platform = SocialUtils.GetActive();
            platform?.CheckSessions();

        }

    }

}
