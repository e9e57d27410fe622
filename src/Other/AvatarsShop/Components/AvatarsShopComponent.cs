/*
 * Fills a list with avatar-border products. It marks the list as loading, builds one
 * AvatarsShopItemComponent per product asynchronously, and ends the loading state when the list
 * reports that it has finished.
 */
using System;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

using MW2.Other.AvatarsShop.Components;
using MW2.Menu.ProfilePopup.Components;

using MW2.ServerApi;

namespace MW2.Other.AvatarsShop.Components
{
	public class AvatarsShopComponent : WindowComponent
	{
		public UnityEngine.UI.Windows.Components.ListComponent list;

		public void SetInfo(ProductAvatarBorderTO[] avatarBorders, Action<ProductAvatarBorderTO> onBuy)
		{
			this.list.BeginLoad();
			if (avatarBorders != null)
			{
				this.list.SetItemsAsync<AvatarsShopItemComponent>(avatarBorders.Length, () =>
				{
					this.list.EndLoad();
				},
				(item, index) =>
				{
					// Each item captures its own product, so its buy callback hands onBuy the
					// product at that index.
					var product = avatarBorders[index];
					item.SetInfo(product, product.borderId, MW2.Managers.AvatarsManager.Type.Border);
					item.SetCallback(() =>
					{
						onBuy(product);
					});
				});
			}
			else
			{
				this.list.EndLoad();
			}
		}
	}
}
