/*
 * Extends the league info panel with the player's all-time best league. After the base display is
 * filled, it looks up the league by the profile's best index, then shows the best rating and that
 * league's icon at a configurable size.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Profile
{
	using MW2.Database;
	using MW2.Managers;
	using MW2.Managers.SocialPlatforms;
	using MW2.UI.Mobile.MainMenu.Components.MpRating;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	public class ProfileLeagueComponent : LeagueInfoComponent
	{
		public TextComponent allTimeBestValue;

		public ImageComponent allTimeBestIcon;

		public IconSize bestLeagueIconSize = IconSize.Large;

		public override void SetInfo(IProfile profile)
		{
			base.SetInfo(profile);
			LeagueInfo leagueByIndex = LeaguesManager.GetLeagueByIndex(profile.bestLeagueIndex);
			this.allTimeBestValue.SetValue(profile.bestLeagueRating);
			this.allTimeBestIcon.SetImage(leagueByIndex.GetIcon(this.bestLeagueIconSize), null, null, null);
		}
	}
}
