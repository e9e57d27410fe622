// Stand-in for the game engine (UnityEngine.Purchasing, the store module): a billing stand-in that knows the products it is
// given and declines every payment (OnPurchaseFailed, PaymentDeclined), unless a test approves one purchase of a product with
// Headless.ApprovePurchase(productId); an approved purchase gets a receipt and goes to ProcessPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined,
        DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    // Prices are not known to the stand-in: a nominal 0.01 USD.
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "$0.01";
        public decimal localizedPrice { get; } = 0.01m;
        public string isoCurrencyCode { get; } = "USD";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; } = true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_Products = new List<Product>();

        public Product WithID(string id) { return this.m_Products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    /// <summary>
    /// Only products and InitiatePurchase(Product) exist here; Unity's IStoreController also has
    /// InitiatePurchase(string productId) and ConfirmPendingPurchase, among others.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        /// <summary>
        /// Both module arguments are ignored and a fresh, empty builder is returned each time; in
        /// Unity the modules decide which store the configuration talks to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!this.m_Products.Exists(p => p.id == id)) this.m_Products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// OnInitialized or OnInitializeFailed is called before Initialize returns, whereas Unity
        /// initializes asynchronously and calls the listener later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.m_Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Billing store = new Billing(listener);
            foreach (ProductDefinition d in builder.m_Products) store.products.m_Products.Add(new Product { definition = d });
            listener.OnInitialized(store, store);
        }
    }

    internal sealed class Billing : IStoreController, IExtensionProvider
    {
        internal static readonly Dictionary<string, int> approved = new Dictionary<string, int>();
        static int transactions;

        readonly IStoreListener listener;
        readonly HashSet<Product> pending = new HashSet<Product>();

        internal Billing(IStoreListener listener) { this.listener = listener; }

        public ProductCollection products { get; } = new ProductCollection();

        /// <summary>
        /// OnPurchaseFailed and ProcessPurchase are called before InitiatePurchase returns, whereas
        /// in Unity the store answers asynchronously, so caller code that runs after the call sees
        /// the outcome already applied in this stub.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null || !this.products.m_Products.Contains(product))
            {
                this.listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (this.pending.Contains(product))
            {
                this.listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            if (!approved.TryGetValue(product.definition.id, out int count) || count <= 0)
            {
                this.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            approved[product.definition.id] = count - 1;
            product.transactionID = "headless-" + (++transactions);
            product.receipt = "{\"Store\":\"Headless\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
            this.pending.Add(product);
            if (this.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Complete)
            {
                this.pending.Remove(product);
            }
        }
    }
}
