/*
 * Adds no members; the background screen's base simply extends GameplayContainer.
 */
using UnityEngine.UI.Windows;

namespace MW2.UI.Gameplay.GameplayBackground
{
    public class GameplayBackgroundScreenBase : GameplayContainer
    {

    }
}
