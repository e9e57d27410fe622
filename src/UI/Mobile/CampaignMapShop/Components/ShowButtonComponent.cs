/*
 * A button that, when pressed, asks its enclosing CampaignMapShopScreen to show one of four shop
 * offers, chosen by the serialized type field.
 */
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.CampaignMapShop.Components
{
    public class ShowButtonComponent : ButtonComponent
    {
		public enum Type : byte
		{
			Episode1 = 0,
			Episode1Sale = 1,
			SeasonPack = 2,
			SeasonPackSale = 3
		}

		public Type type;

		public override void OnInit()
		{
			base.OnInit();
			// A type value outside the four listed members matches no case, so the click does
			// nothing.
			this.SetCallback(this.Do);
		}

		public void Do()
		{
			CampaignMapShopScreen window = this.GetWindow<CampaignMapShopScreen>();
			switch(type)
			{
				case Type.Episode1: window.ShowEpisode1(); break;
				case Type.Episode1Sale: window.ShowEpisode1Sale(); break;
				case Type.SeasonPack: window.ShowSeasonPack(); break;
				case Type.SeasonPackSale: window.ShowSeasonPackSale(); break;
			}
		}
	}
}
