/*
 * Empty container base from which the info popup screen derives.
 */
namespace MW2.UI.Other.InfoPopup {

    using UnityEngine.UI.Windows;

    public class InfoPopupScreenBase : Container {
	
    }

}
