/*
 * Shows a starter-pack offer on a button: gold, gems and card amounts, price, localized caption
 * and description, and a live countdown until the sale ends.
 */
using MW2.Managers;
using MW2.ServerApi;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.MainMenu.Components.Shop 
{

	public class ShopStarterPackButtonComponent : ButtonComponent
	{
		public TextComponent goldValue;
		public TextComponent gemsValue;
		public TextComponent cardsValue;
		public TextComponent time;
		public TextComponent price;
		public TextComponent caption;
		public TextComponent description;
		
		/// <summary>
		/// Kept so the localized texts can be applied again when the language changes.
		/// </summary>
		private ProductStarterPackTO data;
		

		public void SetInfo(ProductStarterPackTO data)
		{
			this.data = data;
			goldValue.SetValue(data.gold);
			gemsValue.SetValue(data.gems);
			cardsValue.SetValue(data.cards);
			price.SetText(PurchasesManager.GetCost(data));
			DoLocalization();
		}
		
		public override void OnLocalizationChanged()
		{
			base.OnLocalizationChanged();
			DoLocalization();
		}
		
		public void DoLocalization()
		{
			// Localization can fire before SetInfo has stored a pack, so nothing is written until
			// data exists.
			if (data == null) return;
			caption.SetText(LocalizationSystem.Get(data.captionKey));
			description.SetText(LocalizationSystem.Get(data.descriptionKey));
		}

		public void Update()
		{
			// Rewrites the remaining sale seconds on every call so the countdown stays current.
			time.SetValue(PurchasesManager.GetStarterPackSecondsForSale());
		}
		
	}
}
