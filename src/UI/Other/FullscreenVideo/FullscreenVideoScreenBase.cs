/*
 * Empty container base from which the fullscreen video screen derives.
 */
namespace MW2.UI.Other.FullscreenVideo {

    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Modules;

    public class FullscreenVideoScreenBase : Container {
	
    }

}
