/*
 * Empty container base from which the second-display empty screen derives.
 */
namespace MW2.UI.Other.EmptyScreenSecondDisplay {

    using UnityEngine.UI.Windows;

    public class EmptyScreenSecondDisplayScreenBase : Container {
	
    }

}
