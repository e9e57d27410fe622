/*
 * Base for in-app purchase stores built on Unity IAP: Init feeds the product list into a
 * ConfigurationBuilder, lets the subclass add settings through Configure, and starts
 * UnityPurchasing, whose OnInitialized or OnInitializeFailed answer the stored onInitialize
 * callback. Purchases register a per-product listener and start the store purchase; failures reach
 * those listeners through OnPurchaseFailed, while processed purchases go to DoProcessPurchase in
 * the subclass. The restoring flag is false only while a purchase started here is pending, and it
 * gates the purchase analytics events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.GameData;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.ServerApi;
using Assets.Scripts.ProfilerTools;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace MW2.Managers
{
	public abstract class StoreService : IStoreListener
	{
		protected ProductTO[] products;

		protected IStoreController controller;
		protected IExtensionProvider extensions;
		/// <summary>
		/// True from Init until the store answers; a second Init while it is set is refused with
		/// false.
		/// </summary>
		private bool initializing;
		private Action<bool> onInitialize;
		private bool isReady;
		protected bool restoring = true;

		/// <summary>
		/// Listeners per product id; several for one id are combined into a single multicast
		/// delegate.
		/// </summary>
		private Dictionary<string, Action<bool>> waitingForProducts = new Dictionary<string, Action<bool>>();

		public StoreService()
		{
			this.products = new ProductTO[0];
		}

		protected void LogPurchase(Product product, PurchaseEventArgs args, string platform)
		{
			// Example: platform P and product id X read the price tier from Shop.P.X; for tier 5
			// and a purchase in EUR the value comes from Currencies.P.EUR.5, or from
			// Currencies.P.USD.5 when that key is absent.
			int price = (int)GameDataSystem.Get(string.Format("Shop.{0}.{1}", (object)platform, (object)args.purchasedProduct.definition.id));
			string priceByCurrencyKey = string.Format("Currencies.{0}.{1}.{2}", (object)platform, (object)args.purchasedProduct.metadata.isoCurrencyCode.ToUpper(), (object)price);
			string priceUSDKey = string.Format("Currencies.{0}.USD.{1}", (object)platform, (object)price);
			if (!GameDataSystem.HasKey(priceByCurrencyKey))
			{
				priceByCurrencyKey = priceUSDKey;
			}
			string currency = "USD";
			float value = GameDataSystem.Get(priceByCurrencyKey);
			string eventName = string.Empty;
			string orderNumber = string.Empty;
			Analytics.SendTransaction(WindowSystem.GetCurrentWindow().windowId, args.purchasedProduct.definition.id, (decimal)value, currency, eventName, orderNumber);
		}

		public void OnOfflineModeChanged(bool offlineMode)
		{
			if (offlineMode)
				return;
			if (this.isReady)
				return;
			// Retries only when coming back online, not yet ready, and holding a product list from
			// an earlier Init.
			if (this.products == null || this.products.Length == 0)
				return;

			// Cleared first so the guard in Init does not reject this retry.
			this.initializing = false;

			this.Init(this.products, result => {});

			this.initializing = false;
		}

		public virtual void Configure(ConfigurationBuilder builder)
		{

		}

		public void Init(ProductTO[] products, Action<bool> onComplete)
		{
			if (this.initializing)
			{
				onComplete(false);
				return;
			}
			this.initializing = true;
			this.onInitialize = onComplete;
			this.products = products;

			try {
				var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
				this.Configure(builder);

				for (int i = 0; i < this.products.Length; ++i) {
					ProductTO product = this.products[i];
					builder.AddProduct(product.id, (UnityEngine.Purchasing.ProductType)product.type);
					// A sale variant with its own id is registered alongside the regular product
					// with the same type.
					if (!string.IsNullOrEmpty(product.idSale)) {
						builder.AddProduct(product.idSale, (UnityEngine.Purchasing.ProductType)product.type);
					}
				}
				// Products are configured before the offline check, but in offline mode the store
				// is not started and the caller gets false.
				if (SocialUtils.IsOfflineMode())
				{
					onComplete(false);
					return;
				}
				// The result arrives later through OnInitialized or OnInitializeFailed, which call
				// the onInitialize stored above.
				UnityPurchasing.Initialize(this, builder);
			} catch (Exception) {
				this.isReady = true;
				onComplete(true);
			}
		}

		public string GetCost(string productId)
		{
			// An empty string stands for an empty id, a store not yet initialized, or a product
			// missing from the catalog.
			if (string.IsNullOrEmpty(productId))
				return string.Empty;
			if (this.controller == null || this.controller.products == null)
				return string.Empty;

			Product productInfo = this.controller.products.WithID(productId);
			if (productInfo == null)
				return string.Empty;
			return productInfo.metadata.localizedPriceString;
		}

		public decimal GetCostDecimal(string productId)
		{
			if (string.IsNullOrEmpty(productId))
				return 0;
			if (this.controller == null || this.controller.products == null)
				return 0;

			Product productInfo = this.controller.products.WithID(productId);
			if (productInfo == null)
				return 0;
			return productInfo.metadata.localizedPrice;
		}

		public ProductTO[] GetProducts()
		{
			return this.products;
		}

		public bool IsReady()
		{
			// Readiness also requires online mode, so it can turn false after initialization.
			return this.isReady && !SocialUtils.IsOfflineMode();
		}

		/// <summary>
		/// Subclass hook: return true if a restore was started and onComplete will be called later;
		/// the base starts none.
		/// </summary>
		public virtual bool DoRestore(Action<bool> onComplete)
		{
			return false;
		}

		public bool Restore(Action<bool> onComplete)
		{
			Analytics.SendEvent("Shop", "Restore", "Processing", null, 1);
			if (this.DoRestore(onComplete))
				return true;

			Analytics.SendEvent("Shop", "Restore", "Failed", null, 1);
			if (onComplete != null)
			{
				onComplete(false);
			}
			return false;
		}

		public void RegisterProductListener(string productId, Action<bool> onComplete)
		{
			Action<bool> action;
			// Adding to an existing entry combines the delegates, so each listener registered for
			// the id runs.
			if (this.waitingForProducts.TryGetValue(productId, out action))
			{
				action += onComplete;
				this.waitingForProducts[productId] = action;
			} else
			{
				this.waitingForProducts.Add(productId, onComplete);
			}
		}

		public void UnregisterAllProductListener(string productId)
		{
			this.waitingForProducts.Remove(productId);
		}

		public void CallProductListener(string productId, bool result)
		{
			Action<bool> action;
			if (this.waitingForProducts.TryGetValue(productId, out action))
			{
				// Listeners stay registered after being called; callers remove them with
				// UnregisterAllProductListener.
				action(result);
			}
		}

		public void Purchase(string productId, Action<bool> onComplete)
		{
			this.restoring = false;
			Product product = this.controller.products.WithID(productId);
			// In the editor no purchase is made: the flag is restored and the caller gets false.
			if (Application.isEditor)
			{
				this.restoring = true;
				if (onComplete != null)
				{
					onComplete(false);
				}
				return;
			}

			if (product != null && product.availableToPurchase)
			{
				// The listener restores the flag before forwarding the result, whichever path
				// delivers it.
				this.RegisterProductListener(product.definition.id, result =>
				                             {
					this.restoring = true;
					if (onComplete != null)
					{
						onComplete(result);
					}
				});
				this.controller.InitiatePurchase(product);
			}
			else
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
				this.restoring = true;
			}
		}

		#region IStoreListener implementation

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
			this.extensions = extensions;
			this.initializing = false;
			this.isReady = true;
			this.onInitialize(true);
			this.onInitialize = null;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			GameLog.LogError(string.Format("StoreService Initialization error: {0}", error), null);
			this.initializing = false;
			this.isReady = false;
			this.onInitialize(false);
			this.onInitialize = null;
		}

		public virtual void DoProcessPurchase(Product product, PurchaseEventArgs args)
		{

		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			Product product = args.purchasedProduct;
			if (!this.restoring && product.definition.type != UnityEngine.Purchasing.ProductType.Subscription) {
				Analytics.SendEvent("Shop", "Purchase", "Processing", product.definition.id, 1);
			}
			this.DoProcessPurchase(product, args);
			// Pending leaves the transaction unconfirmed in Unity IAP, so it stays open until
			// confirmed through the controller; this class does not confirm it itself.
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			GameLog.LogError(string.Format("StoreService Purchase error: {0}", failureReason), null);
			if (!this.restoring && product.definition.type != UnityEngine.Purchasing.ProductType.Subscription) {
				Analytics.SendEvent("Shop", "Purchase", "Failed", product.definition.id, 1);
			}
			// A duplicate transaction outside a restore triggers Restore, and its result, rather
			// than a plain failure, goes to the product's listeners before they are removed.
			if (!this.restoring && failureReason == PurchaseFailureReason.DuplicateTransaction)
				this.Restore(result => {
					this.CallProductListener(product.definition.id, result);
					this.UnregisterAllProductListener(product.definition.id);
				});
			else
			{
				this.CallProductListener(product.definition.id, false);
				this.UnregisterAllProductListener(product.definition.id);
			}
		}

		#endregion


	}
}
