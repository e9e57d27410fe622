/*
 * Shows a shop offer of one hero's skill cards: the hero's card art, the skill icon, an optional
 * price, and a progress label and bar of owned cards against CraftManager.GetCardsCost for the
 * hero's level. SetInfo resolves the hero and skill and then calls SetProgress. SetProgress
 * remembers the last count, so a later non-immediate refresh animates the gain.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Shop
{
    using JetBrains.Annotations;
    using MW2.Database;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using UnityEngine;
    using UnityEngine.UI.Windows.Components;

    public class ShopCardItemComponent : ButtonComponent
    {
        public IconSize iconSize = IconSize.Normal;
        public ImageComponent heroIcon;
        public ImageComponent icon;
        public TextComponent price;
        public TextComponent progressValue;
        public ProgressComponent progress;

        private ProfileHero profileHero;
        private int skillIndex;

        /// <summary>
        /// Holds the card count seen by the previous SetProgress. A value of -1 means there is no
        /// earlier value, so no gain is animated.
        /// </summary>
        private int prevCount = -1;

        public void SetInfo(IProfile profile, ProfileShop.CardItem data, bool immediately = false)
        {
            this.profileHero = profile.GetHeroItem(data.heroId);
            // skillId is one-based, while the skills array and card counts are indexed from zero,
            // so skillId 1 maps to index 0.
            this.skillIndex = data.skillId - 1;

            var skill = this.profileHero.info.skills[this.skillIndex].GetSkill();
            this.heroIcon.SetImage(this.profileHero.info.GetCardFront(this.skillIndex));
            this.icon.SetImage(skill.GetIcon(this.iconSize));

            if (this.price != null)
            {
                this.price.SetValue(data.GetPrice() );
            }

            if (immediately == true)
            {
                this.prevCount = -1;
            }

            this.SetProgress(immediately);
        }

        public void SetProgress(bool immediately)
        {
            var cardsCount = this.profileHero.GetCardsCount(this.skillIndex);  
            // For example, with prevCount 3 and 5 cards now there are 2 new cards. The label first
            // shows 3/cost, and as the tween value goes from 1 to 0 it counts up to 5.
            var newCardsCount = this.prevCount < 0 ? 0 : (cardsCount - this.prevCount);
            this.prevCount = cardsCount;
            var mult = CraftManager.GetCardsCost(this.profileHero.level);
            var cardsMaxString = mult <= 0 ? TextComponent.GetHyphenSymbol() : mult.ToString();
            this.progressValue.SetText(string.Format("{0}/{1}", cardsCount - newCardsCount, cardsMaxString));

            if (immediately == false)
            {
                // Drops any tween still tagged with this component, so two animations never write
                // the label at once.
                TweenerGlobal.instance.removeTweens(this);
                TweenerGlobal.instance.addTween(this, this.progress.duration, 1f, 0f).tag(this).onUpdate((obj, value) =>
                {
                    if (obj == null) return;

                    this.progressValue.SetText(string.Format("{0}/{1}", cardsCount - Mathf.RoundToInt(newCardsCount * value), cardsMaxString));
                });
            }

            // A cost of zero or less shows a hyphen as the maximum and divides by 1, so the bar
            // then receives the raw count.
            if (mult <= 0) mult = 1;
            if (immediately == true)
            {
                this.progress.SetValue(cardsCount / (float)mult, true);
            }
            else
            {
                this.progress.SetValue((cardsCount - newCardsCount) / (float)mult, true);
                this.progress.SetValue(cardsCount / (float)mult, false);
            }
        }
    }
}
