/*
 * Concrete battle-preparing container that adds nothing to its base class.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.UI.BattlePreparing
{
    public class BattlePreparingContainer : BattlePreparingContainerBase
    {

    }
}
