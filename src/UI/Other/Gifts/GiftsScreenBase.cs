/*
 * Empty container base from which the gifts screen derives.
 */
namespace MW2.UI.Other.Gifts {

    using UnityEngine.UI.Windows;

    public class GiftsScreenBase : Container {

    }

}
