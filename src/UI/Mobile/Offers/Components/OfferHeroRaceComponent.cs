/*
 * Colours a gradient with the two UI colours of the offer hero's race each time it starts showing.
 * ApplyValue sets only the gradient's two vertex colours.
 */
using MW2.Database;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Offers.Components
{
    public class OfferHeroRaceComponent : ImageComponent
    {
        private OffersContainer offers;
        public Gradient gradient;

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
            this.gradient.Vertex1 = info.race.uiColor;
            this.gradient.Vertex2 = info.race.uiColor2;
        }
    }
}
