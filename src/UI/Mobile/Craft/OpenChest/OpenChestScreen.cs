/*
 * Screen that hosts CardsComponent for one chest opening. OnParametersPass stores the chest info,
 * OnShowBegin passes it to the cards with a callback that hides this screen, and the drop result
 * goes to the cards through SetData. The result can arrive before or after the screen is shown:
 * SetData forwards it at once only when the screen is Shown, and otherwise OnShowEnd forwards the
 * stored result.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Mobile.Craft.OpenChest.Components;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Craft.OpenChest
{
    public class OpenChestScreen : OpenChestScreenBase
    {
        private CardsComponent cards;
        private ChestInfo chestInfo;
        private ChestDropResponseTO chestData;

        public void OnParametersPass(ChestInfo chestInfo)
        {
            this.chestInfo = chestInfo;
        }
        
        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.cards);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            this.UpdateAll();
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            this.UpdateChestData();
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            // Cleared so a later showing does not reuse this chest or its drop.
            this.chestInfo = null;
            this.chestData = null;
        }

        public void UpdateAll()
        {
            this.SetInfo(SocialUtils.GetActive().GetLocalProfile(), this.chestInfo);
        }

        public void UpdateChestData()
        {
            if (this.chestData != null)
            {
                this.cards.SetData(this.chestData.gold, this.chestData.gems, this.chestData.souls, this.chestData.cards);
            }
        }

        public void SetData(ChestDropResponseTO chestData)
        {
            this.chestData = chestData;

            // Before the screen is shown, the data is only stored; OnShowEnd forwards it.
            if (this.GetState() == WindowObjectState.Shown)
            {
                this.UpdateChestData();
            }
        }

        public void SetInfo(IProfile profile, ChestInfo chestInfo)
        {
            this.cards.SetInfo(profile, chestInfo, this.OnEnd);
        }

        private void OnEnd()
        {
            this.Hide();
        }
    }
}
