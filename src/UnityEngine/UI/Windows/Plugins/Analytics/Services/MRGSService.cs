/*
 * An AnalyticsService named "MRGSAnalytics". It reports itself as not supported, yet as always
 * connected. Its auth key comes from the ServiceItem. Auth and each event, transition, transaction
 * and screen-point coroutine yield one value and finish without sending anything. The SetUserId
 * overloads pass straight to the base class.
 */
using System.Collections.Generic;
using UnityEngine.UI.Windows.Plugins.Services;

namespace UnityEngine.UI.Windows.Plugins.Analytics.Services {
    public class MRGSService : AnalyticsService {

        public override string GetAuthKey(ServiceItem item) {

            // The key is read from the service item as configured, with no check or change.
            return item.authKey;

        }

        public override string GetServiceName() {

            return "MRGSAnalytics";

        }

        public override bool IsSupported() {

            // Returning false marks this service as unsupported to whatever checks IsSupported.
            return false;

        }

        public override bool IsConnected() {

            // Returns true without checking anything, so the connected check in OnApplicationPause
            // always passes.
            return true;

        }

        public override IEnumerator<byte> Auth(string key, ServiceItem serviceItem) {

            // Yields a single value so callers running this as a coroutine finish after one step.
            yield return 0;

        }

        public override void OnApplicationPause(bool paused) { 
			
			if (this.isActive == true && this.IsConnected() == true) {
				
			}

		}

        /// <summary>
        /// Both overloads return the base coroutine unchanged, so user ids behave as
        /// AnalyticsService defines.
        /// </summary>
        public override IEnumerator<byte> SetUserId(long id) { return base.SetUserId(id); }
        public override IEnumerator<byte> SetUserId(string id) { return base.SetUserId(id); }

        public override IEnumerator<byte> OnEvent(int screenId, string group1, string group2, string group3, int weight = 1) {

            // Like the other event methods, this yields once and ends; its arguments are not read.
            yield return 0;

        }

        public override IEnumerator<byte> OnEvent(string eventName, string group1, string group2, string group3, int weight = 1) {

            yield return 0;

        }

        public override IEnumerator<byte> OnScreenTransition(int index, int screenId, int toScreenId, bool popup) {

            yield return 0;

        }

        public override IEnumerator<byte> OnTransaction(int screenId, string productId, decimal price, string currency, string receipt, string signature) {

            yield return 0;

        }

        public override IEnumerator<byte> OnTransaction(string eventName, string productId, decimal price, string currency, string receipt, string signature) {

            yield return 0;

        }

        public override IEnumerator<byte> OnScreenPoint(int screenId, int screenWidth, int screenHeight, byte tag, float x, float y) {

            yield return 0;

        }

    }
}
