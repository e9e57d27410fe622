/*
 * Declares an empty abstract subclass of SkillModificatorInfoBase that adds no members of its own.
 */
namespace MW2.Database.EnergySkills.Modificators
{
	using System;
	using MW2.Database.Values;


	[Serializable]
	public abstract class SkillPlaceHolderModificatorInfoBase : SkillModificatorInfoBase
	{
	}
}
