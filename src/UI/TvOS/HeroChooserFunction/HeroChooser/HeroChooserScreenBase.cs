namespace MW2.UI.TvOS.HeroChooserFunction.HeroChooser {

    using MW2.UI.TvOS.Single.CampaignGrid;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Flows of the hero chooser function window. Returning passes the flag as the route index
    /// (1 for true, 0 for false) to the window that called the function.
    /// </summary>
    public class HeroChooserScreenBase : TvOSContainer {

        public virtual void FlowFunctionReturn(bool value) {

            WindowSystem.CallFunction(this, value == true ? 1 : 0);

        }

        public virtual void FlowHideFunctionReturn(bool value) {

            this.Hide();
            this.FlowFunctionReturn(value);

        }

        public virtual CampaignGridScreen FlowCampaignGrid() {

            return WindowSystemFlow.DoFlow<CampaignGridScreen>(this, 0, 0, false, false, null, null, false);

        }

    }

}
