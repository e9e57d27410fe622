/*
 * Shows its tutorial when the campaign map window becomes active and progress sits between two
 * missions. missionIdCompleted must be completed and missionIdNotCompleted must not be, both
 * checked at any AI complexity.
 */
using MW2.Database;

namespace UnityEngine.UI.Windows.Modules {
    public class CampaignMapShown : TutorialModule {
        
        public MW2.Database.CampaignMapInfo campaignMapInfo;
        
        public int missionIdCompleted;
        
        public int missionIdNotCompleted;
        
        public override void OnWindowActive() {
            base.OnWindowActive();
            // Both maps are loaded on every activation, with null extra arguments, any AI
            // complexity and the default battle mode, so they can be passed to the completion
            // check.
            MW2.Database.MapBaseInfo mission1 = MW2.Managers.BaseManager<MW2.Managers.MapsManager>.instance.LoadMap(this.missionIdCompleted, null, null, MW2.Managers.AIComplexity.Any, MW2.Gameplay.Battle.Mode.Default);
            MW2.Database.MapBaseInfo mission2 = MW2.Managers.BaseManager<MW2.Managers.MapsManager>.instance.LoadMap(this.missionIdNotCompleted, null, null, MW2.Managers.AIComplexity.Any, MW2.Gameplay.Battle.Mode.Default);
            if ((MW2.Managers.CampaignManager.IsCompleted(this.campaignMapInfo, mission1, MW2.Managers.AIComplexity.Any) && !MW2.Managers.CampaignManager.IsCompleted(this.campaignMapInfo, mission2, MW2.Managers.AIComplexity.Any))) {
                this.ShowTutorial();
            }
        }
    }
}
