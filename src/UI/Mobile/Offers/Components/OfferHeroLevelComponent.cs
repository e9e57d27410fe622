/*
 * Shows a before-and-after level pair for the offer's hero, read from the local profile on each
 * show.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferHeroLevelComponent : WindowComponent
    {
        public TextComponent fromLevel;
        public TextComponent toLevel;
        public LocalizationKey keyLevel;
        /// <summary>
        /// Extra levels added on top of the single next level.
        /// </summary>
        public int delta;

        private OffersContainer offers;

        public override void OnInit()
        {
            base.OnInit();
            this.offers = this.GetWindow<OffersContainer>();
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            this.ApplyValue();
        }

        public void ApplyValue()
        {
            HeroInfo info = this.offers.heroInfo;
            ILocalProfile userInfo = SocialUtils.GetActive().GetLocalProfile(0);
            ProfileHero hero = userInfo.GetHeroItem(info);
            int currentLevel = hero.level;
            this.fromLevel.SetText(this.keyLevel, currentLevel);
            // The target is the current level plus one plus delta: level 3 with delta 0 shows 3 to
            // 4, and with delta 2 shows 3 to 6.
            this.toLevel.SetText(this.keyLevel, currentLevel + 1 + this.delta);
        }
    }
}
