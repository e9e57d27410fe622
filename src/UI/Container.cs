/*
 * Base layout window types; Container adds two public flags for offline-mode entry and exit.
 */
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;

namespace MW2.UI {
    public class Container : ContainerBase {
        public bool supportOfflineModeToEnter;
        public bool supportOfflineModeToExit;
    }

    public class ContainerBase : LayoutWindowType {
        
    }
}
