/*
 * Shows complexity markers. Init activates each assigned marker when the given complexity compares
 * at or above that marker's level, and unassigned markers are skipped. GetMaxComplexity reports
 * the highest level that has a marker assigned.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Managers;

namespace MW2.Menu.CampaignTab.Components.Map
{
	public class PointComplexityComponent : WindowComponent
	{
		[Header("Point Complexity Component")]
		public GameObject easy;
		public GameObject normal;
		public GameObject hard;
		public GameObject expert;

		public void Init(AIComplexity complexity)
		{
			if (this.easy != null) this.easy.SetActive(complexity >= AIComplexity.Easy);
			if (this.normal != null) this.normal.SetActive(complexity >= AIComplexity.Normal);
			if (this.hard != null) this.hard.SetActive(complexity >= AIComplexity.Hard);
			if (this.expert != null) this.expert.SetActive(complexity >= AIComplexity.Expert);
		}

		public AIComplexity GetMaxComplexity()
		{
			// The checks run from easy to expert, and each assigned marker overwrites the previous
			// result. So the last non-null one wins, and Any is returned when none are set.
			var complexity = AIComplexity.Any;
			if (this.easy != null) complexity = AIComplexity.Easy;
			if (this.normal != null) complexity = AIComplexity.Normal;
			if (this.hard != null) complexity = AIComplexity.Hard;
			if (this.expert != null) complexity = AIComplexity.Expert;

			return complexity;
		}
	}
}
