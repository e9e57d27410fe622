/*
 * Empty award tip window; its behaviour comes from AwardTipWindowScreenBase.
 */
namespace MW2.UI.Other.AwardTipWindow
{
	public class AwardTipWindowScreen : AwardTipWindowScreenBase
	{
		
	}
}
