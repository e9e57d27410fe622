/*
 * Fills the crafting panel for one hero. It passes the profile and hero to the tab strip, shows
 * the hero's charge count, drives two progress bars and wires a refill button whose gem price
 * comes from CraftManager. SetInfo stores the profile and hero, and DoRecharge reuses them, so
 * SetInfo must run before the refill button is pressed. For limited charges the bars get functions
 * that read the hero's charges rather than fixed numbers, while unlimited charges pin both bars
 * full. Hot-key visibility is only forwarded to the tabs.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.MainMenu.Components.MpRating;

namespace MW2.UI.Mobile.Craft.Craft.Components {
    public class CraftComponent : WindowComponent {

        public TabsComponent tabs;
        public WindowComponent chargesContainer;
        public TextComponent skillsValue;
        public ProgressComponent progressCurrent;
        public ProgressComponent progressOverall;
        public ButtonComponent refillButton;
        public TextComponent heroCaption;
        public Color unlimColor;
        public Color chargeColor;

        private LocalProfile profile;
        private ProfileHero profileHero;

        public void ShowHotKeys() {
            this.tabs.ShowHotKeys();
        }

        public void HideHotKeys() {
            this.tabs.HideHotKeys();
        }

        public void SetInfo(IProfile profile, ProfileHero profileHero) {
            // Cast to LocalProfile because DoRecharge hands it to CraftManager.DoRecharge; a
            // profile of another type leaves this null.
            this.profile = profile as LocalProfile;
            this.profileHero = profileHero;

            if (this.heroCaption != null) {
                this.heroCaption.SetText(profileHero.info.title);
            }

            if (this.tabs != null) {
                this.tabs.SetInfo(profile, profileHero);
            }

            // Without charges data or a text field to show them, the bars and refill button are
            // left as they were.
            if (this.profileHero == null || this.profileHero.charges == null || this.skillsValue == null) return;
            var charges = this.profileHero.charges;
            var maxCharges = profileHero.charges.countMax;
            var costOne = charges.GetCostOneSeconds();
            this.skillsValue.SetText(string.Format("{0}/{1}", charges.count, maxCharges));
            if (this.chargesContainer != null) this.chargesContainer.ShowHide(profileHero.level > 0);
            // Unlimited charges fill both bars with unlimColor and disable refilling, since there
            // is nothing to buy.
            if (charges.IsUnlimited() == true) {
                if (this.progressCurrent != null) {
                    this.progressCurrent.SetValue(1f);
                    this.progressCurrent.SetColor(this.unlimColor);
                }
                this.progressOverall.SetValue(1f);
                this.progressOverall.SetColor(this.unlimColor);
                if (this.refillButton != null) this.refillButton.SetDisabled();
            } else {
                if (this.progressCurrent != null) {
                    this.progressCurrent.SetValue(() => {
                        // Share of the current charge built up so far: seconds used since full
                        // (secMax - sec) modulo the cost of one charge, over that cost. For
                        // example, secMax 300, sec 250 and costOne 30 leave 50 % 30 = 20 seconds
                        // into a 30-second charge.
                        return (profileHero.charges.secMax - profileHero.charges.sec) % costOne / costOne;
                    });
                    this.progressCurrent.SetColor(this.chargeColor);
                }
                this.progressOverall.SetValue(() => {
                    // Cast to float so that, for example, 3 of 5 charges gives 0.6 rather than
                    // integer 0.
                    return (float)profileHero.charges.count / (float)maxCharges;
                });
                this.progressOverall.SetColor(this.chargeColor);
                if (this.refillButton != null) this.refillButton.SetEnabled();
            }

            if (this.refillButton != null) {
                // Gem price for the charges still missing. A price of zero or less shows a hyphen,
                // and SetEnabledState is called after the branch above, so the price makes the
                // final enabled call on the button.
                var cost = CraftManager.GetGemsPerCharge(charges.GetRemaining());
                if (cost > 0) {
                    this.refillButton.SetValue(cost);
                } else {
                    this.refillButton.SetHyphenSymbol();
                }
                this.refillButton.SetEnabledState(cost > 0);
                this.refillButton.SetCallback(() => {
                    this.DoRecharge();
                });
            }
        }

        /// <summary>
        /// Recharges using the profile and hero stored by the last SetInfo. The first callback
        /// disables the refill button and the second enables it again.
        /// </summary>
        public void DoRecharge() {
            CraftManager.DoRecharge(this.profile, this.profileHero, () => {
                this.refillButton.SetDisabled();
            }, () => {
                this.refillButton.SetEnabled();
            });
        }
        
    }
}
