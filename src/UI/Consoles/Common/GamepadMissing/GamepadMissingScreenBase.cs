/*
 * Empty base deriving the gamepad-missing screen from CommonContainer.
 */
namespace MW2.UI.Consoles.Common.GamepadMissing
{
	public class GamepadMissingScreenBase : CommonContainer
	{}
}
