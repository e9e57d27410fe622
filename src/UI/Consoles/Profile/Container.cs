/*
 * Empty profile container types that layer the console container hierarchy for profile screens.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.UI.Consoles.Profile {
    public class ProfileContainer : ProfileContainerBase {
        
    }
    
    public class ProfileContainerBase : ConsolesContainer {

    }
    
}
