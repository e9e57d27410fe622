/*
 * Adds settings for unit modificators to the base class: an optional scale value and an aura
 * effect type.
 */
using System;
using UnityEngine;
using MW2.Database.Values;

namespace MW2.Database.EnergySkills.Modificators
{
	[Serializable]
	public abstract class SkillUnitsModificatorInfoBase : SkillModificatorInfoBase
	{
		[Header("Scale")]
		public bool useScale;
		/// <summary>
		/// Initialised so that the scale value is never null by default.
		/// </summary>
		public FloatValue scale = new FloatValue();

		[Header("Aura")]
		public SkillEffectInfo.EffectType auraType;
	}
}
