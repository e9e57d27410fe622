/*
 * Event carrying the new offline mode state, fixed at construction.
 */
using UnityEngine.UI.Windows;

namespace MW2.Managers.SocialPlatforms {

    public class OfflineModeChanged : IOfflineModeChanged, IManualEvent {

        public OfflineModeChanged(bool state) {

            this.offlineMode = state;

        }

        public bool offlineMode { get; private set; }

    }

}
