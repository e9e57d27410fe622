/*
 * Screen with no behaviour of its own beyond its container base.
 */
namespace MW2.UI.Other.EmptyScreenSecondDisplay {

    using UnityEngine.UI.Windows;

    public class EmptyScreenSecondDisplayScreen : EmptyScreenSecondDisplayScreenBase {
        
    }

}
