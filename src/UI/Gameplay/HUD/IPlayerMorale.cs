/*
 * HUD contract that sets morale from a Player.
 */
using MW2.Gameplay;

namespace MW2.UI.Gameplay.HUD
{
	public interface IPlayerMorale
	{
		void SetMorale(Player player);
	}
}
