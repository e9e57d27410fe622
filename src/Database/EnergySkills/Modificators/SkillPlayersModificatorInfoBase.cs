/*
 * Declares an empty abstract subclass of SkillModificatorInfoBase, giving its configurations a
 * separate base type with no extra members.
 */
using MW2.Gameplay;
using UnityEngine;
using ME;

namespace MW2.Database.EnergySkills.Modificators
{
	using MW2.Database.Skills;
	using MW2.Database.Values;
	using MW2.Gameplay.Modules.Units;
	using MW2.Gameplay.Scene;

	public abstract class SkillPlayersModificatorInfoBase : SkillModificatorInfoBase
	{
	}
}
