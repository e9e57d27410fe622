namespace MW2.UI.Mobile.MainMenu.Components.Profile
{
	using MW2.Managers.SocialPlatforms;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	/// <summary>
	/// Shows the level and progress toward the next level, derived from total experience.
	/// </summary>
	public class ProfileExperienceComponent : WindowComponent
	{
		public TextComponent level;

		public TextComponent expValueCurrent;

		public TextComponent expValueTo;

		public ProgressComponent expProgress;

		public void SetInfo(IProfile profile)
		{
			int levelExperience;
			int levelMaxExperience;
			int levelFromExperience = Math.GetLevelFromExperience(profile.experience, out levelExperience, out levelMaxExperience);
			this.level.SetValue(levelFromExperience);
			this.expValueCurrent.SetValue(levelExperience);
			this.expValueTo.SetValue(levelMaxExperience);
			// The ratio is a float fill fraction, e.g. 150 of 600 gives 0.25; a
			// levelMaxExperience of 0 would give NaN or infinity.
			this.expProgress.SetValue((float)levelExperience / (float)levelMaxExperience, false, null);
		}
	}
}
