using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Craft.Craft.Components {

    /// <summary>
    /// The hero's skill cards for the next upgrade: per skill slot its card, the cards owned
    /// against the cards needed at the hero's level, and that as progress.
    /// </summary>
    public class CardsComponent : WindowComponent {

        public ImageComponent[] icons;
        public TextComponent[] values;
        public ProgressComponent[] progresses;

        public void SetInfo(ILocalProfile profile, ProfileHero profileHero) {

            var cost = CraftManager.GetCardsCost(profileHero.level);
            for (int i = 0; i < profileHero.cards.Length && i < this.values.Length; ++i) {

                var count = profileHero.cards[i];
                this.icons[i].SetImage(profileHero.info.GetCardFront(i));
                this.values[i].SetText(string.Format("{0}/{1}", count, cost));
                this.progresses[i].SetValue(cost > 0 ? (float)count / cost : 1f);

            }

        }

    }

}
