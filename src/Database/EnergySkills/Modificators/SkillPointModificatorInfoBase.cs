/*
 * Adds settings for point modificators to the base class: an aura colour, attribute changes on
 * activation and deactivation, automatic point selection, and flags that control what may destroy
 * the modificator.
 */
using System;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
	[Serializable]
	public abstract class SkillPointModificatorInfoBase : SkillModificatorInfoBase
	{
		[Header("Aura")]
		public bool useAura;
		public Color auraColor;
		
		[Header("Animations")]
		public AnimationParams[] animationsOnActivation;
		public AnimationParams[] animationsOnDeactivation;
		
		[Header("Selection")]
		public bool autoselectPoints;
		
		[Header("Disabling")]
		public bool cantBeDestroyedByPoint;
		public bool cantBeDestroyedByModification;

		[Serializable]
		public class AnimationParams
		{
			public string attributeName;
			public int attributeValue;

			public string restoreAttributeName;
		}
	}
}
