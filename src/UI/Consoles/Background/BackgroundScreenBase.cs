/*
 * Adds no members to ConsolesContainer. BackgroundScreen derives from it.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Consoles.Background
{

    public class BackgroundScreenBase : ConsolesContainer
    {

    }

}
