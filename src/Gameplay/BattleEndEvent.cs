/*
 * Declares an empty battle-end event class whose type alone identifies it through the two
 * interfaces it implements.
 */
using UnityEngine.UI.Windows;

namespace MW2.Gameplay
{
	public class BattleEndEvent : IBattleEndEvent, IManualEvent
	{
	}
}
