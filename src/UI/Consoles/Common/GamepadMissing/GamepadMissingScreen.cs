/*
 * Empty screen class built on its generated base, adding nothing.
 */
namespace MW2.UI.Consoles.Common.GamepadMissing
{
	public class GamepadMissingScreen : GamepadMissingScreenBase
	{}
}
