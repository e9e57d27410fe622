/*
 * Shared base for battle-preparing containers, with no members beyond Container.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.UI.BattlePreparing
{
    public class BattlePreparingContainerBase : Container
    {

    }
}
