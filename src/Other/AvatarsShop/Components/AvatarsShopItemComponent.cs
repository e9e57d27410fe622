/*
 * A shop row built on the avatar-border customization item that also shows a price and a buy
 * button taken from costLinker. Any callback set on the row is attached to both the cost button
 * and the base item.
 */
using System;

using UnityEngine;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;


using MW2.Managers;
using MW2.Menu.ProfilePopup.Components;
using MW2.ServerApi;

namespace MW2.Other.AvatarsShop.Components
{
	public class AvatarsShopItemComponent : CustomizationItemAvatarBorderComponent
	{
		public UnityEngine.UI.Windows.Components.LinkerComponent costLinker;

		ButtonComponent costButton;

		public void SetInfo(ProductTO product, Int32 itemId, MW2.Managers.AvatarsManager.Type type)
		{
			this.costLinker.Get<ITextComponent>().SetText(PurchasesManager.GetCost(product));
			// costButton is fetched only here, so SetInfo must run before either SetCallback
			// overload.
			costLinker.Get(ref costButton);

			SetInfo(itemId, type);
		}

		public override IButtonComponent SetCallback(Action callback)
		{
			this.costButton.SetCallback(callback);

			return base.SetCallback(callback);
		}

		public override IButtonComponent SetCallback(Action<ButtonComponent> callback)
		{
			costButton.SetCallback(callback);

			return base.SetCallback(callback);
		}
	}
}
