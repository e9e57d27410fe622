namespace UnityEngine.UI.Windows.Types
{
	using MW2.Database;

	using UnityEngine.UI.Windows.Components;

	/// <summary>
	/// Tip window that shows the title and description of a hero's skill in one slot.
	/// </summary>
	public class SkillTipWindowType : TipWindowType
	{
		[HeaderAttribute("Required")]
		public TextComponent title;
		public TextComponent description;

		public void OnParametersPass(HeroInfo heroInfo, int slotIndex)
		{
			var skill = heroInfo.skills[slotIndex].GetSkill();
			title.SetText(skill.title);
			description.SetText(skill.description);
		}
	}
}
