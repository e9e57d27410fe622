/*
 * Hides LocalUser's interface-typed binData, chests, shop and offers with properties cast to
 * concrete classes; each as-cast yields null if the stored object differs.
 */
using MW2.ServerApi;
using UnityEngine;

namespace MW2.Managers.SocialPlatforms
{
	public class LocalProfile : LocalUser
	{
		public new BinDataEditable binData
		{
			get
			{
				return base.binData as BinDataEditable;
			}
		}

		public new ProfileChests chests
		{
			get
			{
				return base.chests as ProfileChests;
			}
		}

		public new ProfileShop shop
		{
			get
			{
				return base.shop as ProfileShop;
			}
		}

		public new ProfileOffers offers
		{
			get
			{
				return base.offers as ProfileOffers;
			}
		}
	}
}
