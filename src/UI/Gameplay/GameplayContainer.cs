/*
 * Two empty classes chain GameplayContainer to the window system's Container without adding
 * behavior.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Gameplay
{
    public class GameplayContainer : GameplayContainerBase
    {

    }

    public class GameplayContainerBase : Container
    {

    }
}
