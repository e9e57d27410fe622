/*
 * One row of the league list. SetInfo sets the caption and shows the row only if the league is
 * visibleInList. The icon and highlight marker are applied in OnShowBegin, so rows that are never
 * shown never load them.
 */
using MW2.Database;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI;

namespace MW2.UI.Menu.Components.Leagues {
	public class LeaguesListCellComponent : WindowComponent {
		public ImageComponent icon;
		public TextComponent caption;
		public GameObject highlighted;

		LeagueInfo leagueInfo;
		bool highlightedState;

		public void SetInfo(LeagueInfo leagueInfo, bool highlightedState) {
			this.leagueInfo = leagueInfo;
			this.highlightedState = highlightedState;
			this.caption.SetText(this.leagueInfo.title);
			this.showOnStart = leagueInfo.visibleInList;
			this.ShowHide(this.showOnStart);
		}

		public override void OnShowBegin() {
			base.OnShowBegin();

			this.icon.SetImage(this.leagueInfo.GetIcon(IconSize.Normal));
			this.highlighted.SetActive(highlightedState);
		}
	}
}
