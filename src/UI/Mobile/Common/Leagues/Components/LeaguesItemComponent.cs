/*
 * A single league row that shows the league icon at the configured size and its from and to
 * values, and toggles the selection highlight.
 */
using MW2.Database;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Common.Leagues.Components
{
	public class LeaguesItemComponent : ButtonComponent
	{
		public IconSize iconSize = IconSize.Normal;
		public ImageComponent icon;
		public TextComponent fromValue;
		public TextComponent toValue;

		public UnityEngine.UI.Windows.WindowComponent selectedContainer;

		public void SetInfo(LeagueInfo info, bool selected)
		{
			this.icon.SetImage(info.GetIcon(this.iconSize));
			
			this.fromValue.SetValue(info.fromValue.Get());
			this.toValue.SetValue(info.toValue.Get());
			
			this.selectedContainer.ShowHide(selected);
			
			// Stored in showOnStart so that the list's later ShowHide(item.showOnStart) call keeps
			// the league's visibleInList setting.
			this.showOnStart = info.visibleInList;
			this.ShowHide(this.showOnStart);
		}
	}
}
