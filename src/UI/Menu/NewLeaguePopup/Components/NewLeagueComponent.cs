/*
 * Shows a reached league: SetInfo writes the league title into the text and puts its large icon
 * into the image. Both are public fields set from outside, and SetInfo uses them without a null
 * check.
 */
namespace MW2.UI.Menu.NewLeaguePopup.Components
{
    using MW2.Database;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// The reached league: its name and large icon.
    /// </summary>
    public class NewLeagueComponent : WindowComponent
    {
        public TextComponent title;
        public ImageComponent icon;

        public void SetInfo(LeagueInfo leagueInfo)
        {
            this.title.SetText(leagueInfo.title);
            this.icon.SetImage(leagueInfo.GetIcon(IconSize.Large));
        }
    }
}
