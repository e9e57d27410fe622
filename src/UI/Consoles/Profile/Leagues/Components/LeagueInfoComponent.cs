/*
 * Fills the league summary panel from one user score: the league name, highlight and icon at the
 * configured size, the place, the rating, the best rating and the best league's icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.ServerApi;
using MW2.Database;
using MW2.Managers;

namespace MW2.UI.Consoles.Profile.Leagues.Components
{
	public class LeagueInfoComponent : global::UnityEngine.UI.Windows.WindowComponent
	{
		public global::UnityEngine.UI.Windows.Components.ImageComponent icon;
		public IconSize iconSize = IconSize.Large;

		public global::UnityEngine.UI.Windows.Components.TextComponent placeValue;

		public global::UnityEngine.UI.Windows.Components.TextComponent ratingValue;

		public ImageComponent highlight;

		public global::UnityEngine.UI.Windows.Components.TextComponent leagueName;

		public ImageComponent bestIcon;
		public IconSize bestIconSize;
		public TextComponent bestRating;

		public void SetInfo(BoardTO.UserScore userScore)
		{
			// A null score returns at once and leaves whatever the panel showed before.
			if (userScore == null) return;
			
			var league = LeaguesManager.GetLeagueByIndex(userScore.leagueIndex);
			var bestLeague = LeaguesManager.GetLeagueByIndex(userScore.bestLeagueIndex);
			
			this.leagueName.SetText(league.title);
			this.highlight.SetImage(league.highlight);
			this.icon.SetImage(league.GetIcon(this.iconSize));

			this.placeValue.SetHyphenSymbol();
			this.ratingValue.SetHyphenSymbol();
			
			// Place and rating are first reset to a hyphen and overwritten only when nonzero, so a
			// position of 0 shows as a hyphen. bestRating has no reset, so it keeps its earlier
			// text when the value is 0.
			if (userScore.position != 0) this.placeValue.SetValue(userScore.position);
			if (userScore.leagueRating != 0) this.ratingValue.SetValue(userScore.leagueRating);
			if (userScore.bestLeagueRating != 0) this.bestRating.SetValue(userScore.bestLeagueRating);
			
			this.bestIcon.SetImage(bestLeague.GetIcon(this.bestIconSize));
		}
	}
}
