/*
 * Shows a hero's soul offer: the hero's soul icon, an optional price, and a progress label and bar
 * of the hero's souls against soulsMax. Like the card offer, SetInfo resolves the hero and calls
 * SetProgress. prevCount remembers the last soul count, so a non-immediate refresh animates the
 * label and bar from the old count to the new one.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Shop
{
    using JetBrains.Annotations;
    using MW2.Database;
    using MW2.Managers;
    using MW2.Managers.SocialPlatforms;
    using UnityEngine;
    using UnityEngine.UI.Windows.Components;

    public class ShopSoulItemComponent : ButtonComponent
    {
        public ImageComponent icon;
        public TextComponent price;
        public TextComponent progressValue;
        public ProgressComponent progress;

        private ProfileHero profileHero;

        /// <summary>
        /// Holds the soul count from the previous SetProgress. A value of -1 means there is no
        /// earlier value, and an immediate SetInfo resets it.
        /// </summary>
        private int prevCount = -1;

        public void SetInfo(IProfile profile, ProfileShop.SoulItem data, bool immediately = false)
        {
            this.profileHero = profile.GetHeroItem(data.heroId);

            this.icon.SetImage(this.profileHero.info.soulIcon);

            if (this.price != null)
                this.price.SetValue(data.GetPrice());

            if (immediately == true)
            {
                this.prevCount = -1;
            }

            this.SetProgress(immediately);
        }

        public void SetProgress(bool immediately)
        {
            var soulsCount = this.profileHero.souls;
            // For example, with prevCount 10 and 14 souls now, 4 souls are new. The label starts
            // at 10/max, and the tween counts it up to 14.
            var newSoulsCount = this.prevCount < 0 ? 0 : (soulsCount - this.prevCount);
            this.prevCount = soulsCount;
            var mult = this.profileHero.soulsMax;
            var cardsMaxString = mult <= 0 ? TextComponent.GetHyphenSymbol() : mult.ToString();
            this.progressValue.SetText(string.Format("{0}/{1}", soulsCount - newSoulsCount, cardsMaxString));

            if (immediately == false)
            {
                TweenerGlobal.instance.removeTweens(this);
                TweenerGlobal.instance.addTween(this, this.progress.duration, 1f, 0f).tag(this).onUpdate((obj, value) =>
                {
                    if (obj == null) return;
                    this.progressValue.SetText(string.Format("{0}/{1}", soulsCount - Mathf.RoundToInt(newSoulsCount * value), cardsMaxString));
                });
            }

            // When soulsMax is zero or less, the label shows a hyphen and the bar divides by 1 to
            // avoid dividing by zero.
            if (mult <= 0) mult = 1;
            if (immediately == true)
            {
                this.progress.SetValue(soulsCount / (float)mult, true);
            }
            else
            {
                // The first call passes true, as the immediate branch does, to put the bar at the
                // old fraction. The second passes false, moving it toward the new fraction.
                this.progress.SetValue((soulsCount - newSoulsCount) / (float)mult, true);
                this.progress.SetValue(soulsCount / (float)mult, false);
            }
        }
    }
}
