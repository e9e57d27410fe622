/*
 * Shows the player's level in a text field, computed from the local profile's experience through
 * Math.GetLevelFromExperience.
 */
using MW2.Database;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.NewLevel.Components
{
    public class LevelComponent : WindowComponent
    {
        public TextComponent number;

        public void SetInfo(ILocalProfile userInfo, AwardInfo awardInfo)
        {
            this.number.SetValue(Math.GetLevelFromExperience(userInfo.experience));
        }
    }
}
