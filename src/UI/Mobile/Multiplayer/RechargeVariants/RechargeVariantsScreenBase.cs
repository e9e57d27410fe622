/*
 * Base type for the recharge choice screen; it adds nothing to MultiplayerContainer.
 */
namespace MW2.UI.Mobile.Multiplayer.RechargeVariants
{
    public class RechargeVariantsScreenBase : MultiplayerContainer { }
}
