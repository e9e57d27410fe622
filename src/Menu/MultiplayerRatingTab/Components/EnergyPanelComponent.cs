/*
 * Shows the local profile's current and maximum energy and keeps them up to date while the panel
 * is visible. It subscribes to the profile's energy-changed event when showing starts and
 * unsubscribes when hiding starts. The charge button hands the action set by SetInfo to the
 * recharge window.
 */
namespace MW2.Menu.MultiplayerRatingTab.Components
{
    using System;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using MW2.UI.Mobile.Multiplayer.RechargeVariants;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Energy of the local player next to the go button, with a charge button. Charging opens the
    /// recharge choices; onCharge runs when that window is left.
    /// </summary>
    public class EnergyPanelComponent : WindowComponent
    {
        public TextComponent energy;
        public TextComponent energyMax;
        public ButtonComponent chargeButton;

        private Action onCharge;

        public override void OnInit()
        {
            base.OnInit();

            this.chargeButton.SetCallback(this.Charge);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            var profile = SocialUtils.GetActive().GetLocalProfile();
            profile.AddCallback(CallbackEventType.EnergyChanged, this.OnEnergyChanged);
            // Fills the texts right away, since no energy event may come while the panel is
            // showing.
            this.OnEnergyChanged(profile);
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            // Pairs with the subscription in OnShowBegin, so a hidden panel gets no energy
            // updates.
            SocialUtils.GetActive().GetLocalProfile().RemoveCallback(CallbackEventType.EnergyChanged, this.OnEnergyChanged);
        }

        public void SetInfo(Action onCharge)
        {
            this.onCharge = onCharge;
        }

        public void Charge()
        {
            // The same action is passed for both parameters. If SetInfo was never called, null is
            // passed for both.
            WindowSystem.Show<RechargeVariantsScreen>(w => w.OnParametersPass(this.onCharge, this.onCharge));
        }

        private void OnEnergyChanged(IProfile profile)
        {
            // Reads the active local profile again rather than the profile passed in.
            var local = SocialUtils.GetActive().GetLocalProfile();
            this.energy.SetValue(local.energy);
            this.energyMax.SetValue(local.maxEnergy);
        }
    }
}
