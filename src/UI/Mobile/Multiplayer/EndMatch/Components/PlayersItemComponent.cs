/*
 * Fills one end-match player row: avatar, league, hero, flag, name, total score, score change and
 * level. It returns whether the row may open a profile; that is true only for a player who is not
 * the local user and whose userId is above 0.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using static MW2.ServerApi.HistoryListTO;
using MW2.UI.Menu.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.EndMatch.Components 
{
	public class PlayersItemComponent : ButtonComponent
	{
		public ImageComponent flag;
		public LinkerComponent avatarLinker;
        private ProfileAvatarComponent avatar;
        public TextComponent username;
        public TextComponent level;
        public ImageComponent heroIcon;
        public ImageComponent league;
        public IconSize leagueIconSize;
        public TextComponent ratingValue;
        public TextComponent ratingDelta;
        public Color ratingDeltaUpColor;
        public Color ratingDeltaDownColor;
        public WindowComponent profileButton;
        public WindowComponent even;
        public WindowComponent winner;

		public bool SetInfo(int index, HistoryItem.Player playerItem, bool showWinner) {
            if (even != null) {
			    // Stripes rows 0, 2, 4 and so on.
			    even.ShowHide(index % 2 == 0);
            }
            if (winner != null) {
                // The winner mark needs both a win and showWinner, which the list sets only for
                // FFA.
                winner.ShowHide((playerItem.win == true) && showWinner == true);
            }

            bool enabled = playerItem.userInfo.userId != SocialUtils.GetActive().GetLocalProfile().serverUserId && playerItem.userInfo.userId > 0;

            if (profileButton != null) {
                profileButton.ShowHide(enabled);
            }
            SetEnabledState(enabled);

            avatarLinker.Get(ref avatar);
			avatar.SetInfo(playerItem.userInfo.avatarIndex, playerItem.userInfo.avatarBorderIndex);
            
			league.SetImage(LeaguesManager.GetLeagueByIndex(playerItem.userInfo.leagueIndex).GetIcon(leagueIconSize));
			HeroInfo info = HeroesManager.GetInfo(playerItem.heroClientId, playerItem.heroLevel);
            if (heroIcon != null) {
			    heroIcon.SetImage(info.GetIcon(IconSize.Small));
            }

            // The flag comes from the first PlayerInfo record whose color matches this player's
            // color.
            Sprite playerFlag = DatabaseManager.GetFilteredFirst<PlayerInfo>(x => x.color == playerItem.playerInfo.GetColor()).flag;

            flag.SetImage(playerFlag);

            username.SetText(playerItem.userInfo.name);
            
			ratingValue.SetValue(playerItem.scoreTotal);
			// For example, a score of 5 shows "+5" in the up color and -12 shows "-12" in the down
			// color; a score of 0 gives "-0", but the branch below hides it.
			ratingDelta.SetText(playerItem.score <= 0 ? string.Format("-{0}", Mathf.Abs(playerItem.score)) : string.Format("+{0}", playerItem.score));

			if (playerItem.score > 0) {
				ratingDelta.Show();
				ratingDelta.SetTextColor(ratingDeltaUpColor);
			} else if (playerItem.score < 0) {
				ratingDelta.Show();
				ratingDelta.SetTextColor(ratingDeltaDownColor);
			} else {
				ratingDelta.Hide();
			}

            if (level != null) {
			    level.SetValue(playerItem.userInfo.exp.GetLevelFromExperience());
            }

			return enabled;
		}
	}
}
