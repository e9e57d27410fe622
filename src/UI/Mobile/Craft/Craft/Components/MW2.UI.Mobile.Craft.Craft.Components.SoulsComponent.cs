/*
 * Shows a hero's souls as a "have/needed" count, with the hero's soul icon and its back, plus a
 * progress bar. The needed amount comes from the hero's HeroesManager entry for its current level.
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
    public class SoulsComponent : WindowComponent {

        public ImageComponent icon;
        public ImageComponent iconBack;

        public TextComponent value;

        public ProgressComponent progress;

        public void SetInfo(ProfileHero profileHero) {

            var heroItem = HeroesManager.GetItem(profileHero.info.clientId);

            var maximum = heroItem.GetSoulsByLevel(profileHero.level);

            this.value.SetText(string.Format("{0}/{1}", profileHero.souls, maximum));

            this.icon.SetImage(profileHero.info.soulIcon);
            this.iconBack.SetImage(profileHero.info.soulIconBack);

            // Float division, so 15 of 20 souls fills the bar to 0.75.
            this.progress.SetValue((float)profileHero.souls / (float)maximum);

        }

    }
}
