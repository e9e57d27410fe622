/*
 * Empty subclass of UserTipWindowScreenBase with no behaviour of its own.
 */
namespace MW2.UI.Other.UserTipWindow
{
    using UnityEngine.UI.Windows;

    public class UserTipWindowScreen : UserTipWindowScreenBase
    {
        
    }
}
