/*
 * Tip window type that fills its title and description text components from an AwardInfo passed as
 * parameters.
 */
namespace UnityEngine.UI.Windows.Types
{
	using MW2.Database;

	using UnityEngine.UI.Windows.Components;

	public class AwardTipWindowType : TipWindowType
	{
		[HeaderAttribute("Required")]
		public TextComponent title;
		public TextComponent description;

		public void OnParametersPass(AwardInfo awardInfo)
		{
			title.SetText(awardInfo.title);
			description.SetText(awardInfo.description);
		}
	}
}
