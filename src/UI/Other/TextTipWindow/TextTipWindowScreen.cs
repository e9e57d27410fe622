/*
 * Empty subclass of TextTipWindowScreenBase with no behaviour of its own.
 */
namespace MW2.UI.Other.TextTipWindow
{
    using UnityEngine.UI.Windows;

    public class TextTipWindowScreen : TextTipWindowScreenBase
    {
        
    }
}
