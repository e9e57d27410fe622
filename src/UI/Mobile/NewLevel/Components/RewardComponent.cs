/*
 * Shows what an award grants: a player-count caption, a mode caption and icon, and a gem amount.
 * The players and mode blocks are shown or hidden by their enabled flags, but their texts and icon
 * are set either way, looked up through DatabaseManager from the award's values.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.NewLevel.Components
{
    public class RewardComponent : WindowComponent
    {
        public WindowComponent playersContainer;
        public TextComponent playersCountCaption;
        public WindowComponent modeContainer;
        public ImageComponent modeIcon;
        public TextComponent modeCaption;
        public TextComponent gemsValue;

        public void SetInfo(ILocalProfile userInfo, AwardInfo awardInfo)
        {
            this.playersContainer.ShowHide(awardInfo.players.enabled);
            this.playersCountCaption.SetText(DatabaseManager.GetSource( x => x.GetPlayersLocalization(awardInfo.players.players)));

            this.modeContainer.ShowHide(awardInfo.mods.enabled);
            this.modeCaption.SetText(DatabaseManager.GetSource(x => x.GetModTypeLocalization(awardInfo.mods.mods)));
            this.modeIcon.SetImage(DatabaseManager.GetSource(x => x.GetModTypeIcon(awardInfo.mods.mods)));

            this.gemsValue.SetValue(awardInfo.resources.gems.Get());
        }
    }
}
