/*
 * Image showing the main texture of the hero set on the enclosing OffersContainer, refreshed each
 * time it starts showing, so the container's OnParametersPass must run first.
 */
using MW2.Database;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferHeroComponent : ImageComponent
    {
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
            this.SetImage(info.mainTextureResource);
        }
    }
}
