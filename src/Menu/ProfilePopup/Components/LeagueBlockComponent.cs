/*
 * Profile block with the current and the best league: title, icons, place and rating. Its
 * show-more button opens the leagues popup instead of switching tabs.
 */
namespace MW2.Menu.ProfilePopup.Components
{
    using MW2.Database;
    using MW2.Managers.SocialPlatforms;
    using MW2.UI.Menu.MultiplayerLeaguesPopup;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using MW2.Managers;

    public class LeagueBlockComponent : BlockComponentBase
    {
        public TextComponent header;
        public ImageComponent currentLeagueIcon;
        public TextComponent currentLeaguePlace;
        public TextComponent currentLeagueRating;
        public ImageComponent bestLeagueIcon;
        public TextComponent bestLeaguePlace;
        public TextComponent bestLeagueRating;

        public override bool IsShowMoreDefault()
        {
            // False keeps the base from wiring show-more to tab selection; SetInfo installs the
            // leagues popup callback instead.
            return false;
        }

        public override void SetInfo(IProfile profile)
        {
            base.SetInfo(profile);

            var currentLeague = LeaguesManager.GetLeagueByIndex(profile.leagueIndex);
            var bestLeague = LeaguesManager.GetLeagueByIndex(profile.bestLeagueIndex);

            this.header.SetText(currentLeague.title);
            // The current league uses the normal icon size and the best league uses the small one.
            this.currentLeagueIcon.SetImage(
                currentLeague.GetIcon(IconSize.Normal),
                null, null, null
            );
            // A place or rating of zero is shown as a hyphen instead of a number.
            if (profile.leaguePlace != 0) this.currentLeaguePlace.SetValue(profile.leaguePlace); else this.currentLeaguePlace.SetHyphenSymbol();
            if (profile.leagueRating != 0) this.currentLeagueRating.SetValue(profile.leagueRating); else this.currentLeagueRating.SetHyphenSymbol();

            if (profile.bestLeaguePlace != 0) this.bestLeaguePlace.SetValue(profile.bestLeaguePlace); else this.bestLeaguePlace.SetHyphenSymbol();
            if (profile.bestLeagueRating != 0) this.bestLeagueRating.SetValue(profile.bestLeagueRating); else this.bestLeagueRating.SetHyphenSymbol();

            this.bestLeagueIcon.SetImage(
                bestLeague.GetIcon(IconSize.Small),
                null, null, null
            );

            // Replaced on every SetInfo, so the popup opens for the profile and current league set
            // last.
            this.SetShowMoreCallback(() => {

                WindowSystem.Show<MultiplayerLeaguesPopupScreen>(
                    x => x.OnParametersPass(currentLeague, profile.serverUserId)
                );

            });
        }
    }
}
