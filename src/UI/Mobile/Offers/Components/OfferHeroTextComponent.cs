/*
 * Text that inserts the offer hero's localized title into the keyText template on each show,
 * reading heroInfo from the enclosing OffersContainer.
 */
using MW2.Database;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferHeroTextComponent : TextComponent
    {
        private OffersContainer offers;
        public LocalizationKey keyText;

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
            this.SetText(this.keyText, LocalizationSystem.Get(info.title));
        }
    }
}
