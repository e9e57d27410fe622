/*
 * Empty container base from which the chests-for-spirit screen derives.
 */
namespace MW2.UI.Other.ChestsForSpirit {

    using UnityEngine.UI.Windows;

    public class ChestsForSpiritScreenBase : Container {
	
    }

}
