namespace MW2.UI.TvOS.Single.CampaignGrid {

    using MW2.Managers;
    using MW2.TvOS.Common;
    using MW2.UI.Mobile.Campaign.Campaign;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// tvOS campaign choice: a grid of the campaign groups set in the inspector (groupId of each
    /// item). A click opens that group's campaign map and hides the grid.
    /// </summary>
    public class CampaignGridScreen : SingleContainer {

        public GridListInfo groups = new GridListInfo() { items = new GridItemInfo[0] };

        private GridComponent grid;

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.grid);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            this.grid.SetInfo(this.groups, this.OnGroupClick);

        }

        private void OnGroupClick(GridItemInfo item) {

            var group = CampaignManager.GetCampaignMapInfoById(item.groupId);
            if (group == null) return;

            WindowSystem.Show<CampaignScreen>(x => x.OnParametersPass(group, null));
            this.Hide();

        }

    }

}
