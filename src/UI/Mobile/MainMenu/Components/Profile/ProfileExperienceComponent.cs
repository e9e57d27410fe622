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
			int num;
			int num2;
			int levelFromExperience = Math.GetLevelFromExperience(profile.experience, out num, out num2);
			this.level.SetValue(levelFromExperience);
			this.expValueCurrent.SetValue(num);
			this.expValueTo.SetValue(num2);
			// The ratio is a float fill fraction, e.g. 150 of 600 gives 0.25; a num2 of 0 would
			// give NaN or infinity.
			this.expProgress.SetValue((float)num / (float)num2, false, null);
		}
	}
}
