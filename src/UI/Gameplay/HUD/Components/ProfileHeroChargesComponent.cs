/*
 * Shows the local player's hero charge count in the HUD, plus a gem-priced recharge button. On
 * show it subscribes to the local profile's charge and resource change callbacks and raises a
 * charge change so the display draws at once. It also registers skill callbacks with
 * MultiplayerManager that take away or give back one charge for the local user's hero. A recharge
 * hides the button and sends a request. On success it subtracts the gems and fills the charges to
 * maximum; on error it shows the button again.
 */
using System.Linq;
using MW2.Gameplay;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using Assets.Scripts.ProfilerTools;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Gameplay.HUD.Components
{
    public class ProfileHeroChargesComponent : UnityEngine.UI.Windows.WindowComponent
    {
        public TextComponent currentCharges;
        public ButtonComponent rechargeButton;
        
        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Subscribe removes its callbacks before adding them, so showing again does not
            // register them twice.
            this.Subscribe();

            var profile = SocialUtils.GetActive().GetLocalProfile(0);
            MultiplayerManager.SetSkillCallbacks(OnSkillUsed, OnSkillReverted);

            // The recharge button keeps the profile fetched at show time.
            this.rechargeButton.SetCallback(() => DoRecharge(profile));
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            this.Unsubscribe();
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            // Unsubscribes again at hide end, as well as at hide begin.
            this.Unsubscribe();
        }
        
        public void Subscribe()
        {
            this.Unsubscribe();

            var profile = SocialUtils.GetActive().GetLocalProfile(0);
            profile.AddCallback(CallbackEventType.HeroChargeChanged, OnHeroChargeChanged);
            profile.AddCallback(CallbackEventType.ResourcesChanged, OnHeroChargeChanged);

            profile.RaiseCallback(CallbackEventType.HeroChargeChanged, false);
        }

        public void Unsubscribe()
        {
            var profile = SocialUtils.GetActive().GetLocalProfile(0);
            profile.RemoveCallback(CallbackEventType.HeroChargeChanged, OnHeroChargeChanged);
            profile.RemoveCallback(CallbackEventType.ResourcesChanged, OnHeroChargeChanged);
        }

        private void OnHeroChargeChanged(IProfile profile)
        {
            if (Battle.current == null)
                return;

            // Finds the battle player whose user id matches the profile's server user id. Nothing
            // changes without a battle or without a match.
            var player = Battle.current.players.players.FirstOrDefault(x => x.userInfo != null && x.userInfo.id == profile.serverUserId);
            if (player == null)
                return;

            var localProfile = profile as ILocalProfile;
            var profileHero = profile.GetHeroItem(player.heroInfo.clientId);
            // A hero with no charge data leaves the widget as it was.
            if (profileHero.charges == null)
            {
                return;
            }

            // show is always true here, so only the other conditions decide visibility.
            var show = true;
            this.currentCharges.SetValue(profileHero.charges.count);
            // The count is shown only in a real match and only when the charges are not unlimited.
            this.currentCharges.ShowHide(show && Battle.current.matchingParameters.real && !profileHero.charges.IsUnlimited());
            var rechargeCost = CraftManager.GetGemsPerCharge(profileHero.charges.GetRemaining());
            this.rechargeButton.SetValue(rechargeCost);
            // The button needs all of these: a positive cost, a real match, limited charges,
            // enough gems and at most 5 charges left. Example: with 3 charges, a cost of 10 and 8
            // gems, it stays hidden.
            this.rechargeButton.ShowHide(rechargeCost > 0 && show && Battle.current.matchingParameters.real && !profileHero.charges.IsUnlimited() && localProfile.resources.gems >= rechargeCost && profileHero.charges.count <= 5);
        }
        
        public void OnSkillUsed(Player player)
        {
            // Only the local user's own skill use changes charges; the skills of other players are
            // ignored.
            var localProfile = SocialUtils.GetActive().GetLocalProfileForEdit(0);
            if (player.userInfo.id == localProfile.serverUserId)
            {
                localProfile.SubtractHeroesCharge(player.heroInfo.clientId, 1);
            }
        }

        public void OnSkillReverted(Player player)
        {
            var localProfile = SocialUtils.GetActive().GetLocalProfileForEdit(0);
            if (player.userInfo.id == localProfile.serverUserId)
            {
                localProfile.AddHeroesCharge(player.heroInfo.clientId, 1);
            }
        }

        public void DoRecharge(ILocalProfile localProfile)
        {
            var player = Battle.current.players.allPlayers.FirstOrDefault(x => x.userInfo.id == localProfile.serverUserId);
            if (player == null)
                return;

            var profile = SocialUtils.GetActive().GetLocalProfileForEdit(0);
            var profileHero = profile.GetHeroItem(player.heroInfo.clientId);
            var heroCharges = profileHero.charges;
            var remaining = heroCharges.GetRemaining();
            // The cost is computed before the request from the remaining charges, and that same
            // amount is subtracted on success.
            var rechargeCost = CraftManager.GetGemsPerCharge(remaining);

            // Hidden while the request is pending, and shown again only if it fails.
            this.rechargeButton.Hide();

            NetworkManager.CraftCharge(response =>
            {
                if (response.WithError() == false)
                {
                    profile.SubtractResources(new CostResources() { gems = rechargeCost });
                    profile.SetHeroesChargeMax(profileHero.info.clientId);
                }
                else
                {
                    GameLog.LogError("Error: " + response.error.text);
                    this.rechargeButton.Show();
                }
            });
        }
    }
}
