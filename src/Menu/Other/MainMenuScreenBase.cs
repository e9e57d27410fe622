namespace MW2.Menu.Other
{
    using MW2.Database;
    using MW2.Managers.SocialPlatforms;
    using MW2.UI.Mobile;
    using MW2.UI.Mobile.Campaign.Campaign;
    using MW2.UI.Mobile.Common.Leagues;
    using MW2.UI.Mobile.Craft.Craft;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Flows of the mobile main menu; its tabs open these screens over the menu, which stays. Flow
    /// ids of the lost flow graph are 0.
    /// </summary>
    public class MainMenuScreenBase : MobileContainer
    {
        public override void OnShowEnd()
        {
            base.OnShowEnd();

            // The mobile menu is the platform's default window, as the console screens set theirs.
            WindowSystem.SetDefaultsForRuntime(this);
        }

        public virtual CraftScreen FlowCraft(ProfileHero profileHero)
        {
            return WindowSystemFlow.DoFlow<CraftScreen>(this, 0, 0, false, false, w => w.OnParametersPass(profileHero), null, false);
        }

        /// <summary>
        /// Opens the campaign map of the group, not centred on a map.
        /// </summary>
        public virtual CampaignScreen FlowCampaign(CampaignMapInfo mapGroupInfo)
        {
            return WindowSystemFlow.DoFlow<CampaignScreen>(this, 0, 0, false, false, w => w.OnParametersPass(mapGroupInfo, null), null, false);
        }

        public virtual LeaguesScreen FlowLeagues(long userId, int userLeagueIndex)
        {
            return WindowSystemFlow.DoFlow<LeaguesScreen>(this, 0, 0, false, false, w => w.OnParametersPass(userId, userLeagueIndex), null, false);
        }
    }
}
