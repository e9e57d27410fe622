/*
 * Relays Unity's application pause and focus messages to two static events, so other code can
 * subscribe without holding this component. Each message passes Unity's flag straight to the
 * matching event's Invoke.
 */
namespace MW2.Managers {
    using ME.Events;
    using UnityEngine.UI.Windows;

    public class UnityAPIManager : BaseManager<UnityAPIManager> {

		public class UnityOnApplicationFocus : SimpleEvent<bool> { }
		public class UnityOnApplicationPause : SimpleEvent<bool> { }

		public static UnityOnApplicationFocus onApplicationFocus = new UnityOnApplicationFocus();
		public static UnityOnApplicationPause onApplicationPause = new UnityOnApplicationPause();

        public UnityAPIManager() { }

		public void OnEnable() {

            this.OnRegister();
			
		}

		public void OnDisable() {

            this.OnUnregister();

		}

        public void OnRegister() {

        }

        public void OnUnregister() {

        }

		public void OnApplicationPause(bool pause) {

			UnityAPIManager.onApplicationPause.Invoke(pause);

		}

		public void OnApplicationFocus(bool focus) {

			UnityAPIManager.onApplicationFocus.Invoke(focus);

		}

	}

}
