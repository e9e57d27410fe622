/*
 * Shop catalogue and purchase data. ShopTO lists products grouped by kind, each kind a subclass of
 * ProductTO. UserShopTO holds the user's purchase states. ReceiptTO carries a store purchase to
 * the server, and PurchaseResultTO returns its outcome.
 */
namespace MW2.ServerApi
{
    public class ProductTO : ModelTO
    {
        public string id;
        public string idSale;
        public int clientId;
        public byte type;
        public bool enabled;
    }

    public class ProductCampaignTO : ProductTO
    {
        public int groupId;
        public bool partiallyFree;
        public int missionId;
        /// <summary>
        /// Holds several mission ids alongside the single missionId field.
        /// </summary>
        public int[] missionIds;
    }

    public class ProductAvatarBorderTO : ProductTO
    {
        public int borderId;
    }

    public class ProductGemsTO : ProductTO
    {
        public bool bestPrice;
        public bool mostPopular;
        public int gemsValue;
    }

    public class ProductOfferTO : ProductTO
    {
        public int offerId;
    }

    public class ProductStarterPackTO : ProductTO
    {
        public int gold;
        public int gems;
        public int cards;
        public string captionKey;
        public string descriptionKey;
        public int chestId;
    }

    /// <summary>
    /// The id field is a string, like ProductTO.id.
    /// </summary>
    public class PurchaseTO : ModelTO
    {
        public string id;
        public bool purchased;
        public bool visibleInShop;
        public long availableTillTs;
        public int saleSecs;
    }

    /// <summary>
    /// Each product kind has its own typed array, so every entry keeps the fields of its subclass.
    /// </summary>
    public class ShopTO : ModelTO
    {
        public int version;
        public ProductGemsTO[] gemsItems;
        public ProductCampaignTO[] campaignItems;
        public ProductAvatarBorderTO[] avatarBorders;
        public ProductStarterPackTO[] starterPacks;
        public ProductOfferTO[] offers;
    }

    public class UserShopTO : ModelTO
    {
        public PurchaseTO[] purchases;
        /// <summary>
        /// saleSecs appears both on each purchase and on the user's shop as a whole.
        /// </summary>
        public int saleSecs;
    }

    public class ReceiptTO : ModelTO
    {
        public string method;
        public string receiptData;
        public string unityId;
        public string storeId;
        public string transactionId;
    }

    public class PurchaseResultTO : ModelTO
    {
        public string id;
        public bool profileFlagsUpdate;
    }

    public class MarketViewRequestTO : ModelTO
    {
        public string platform;
    }
}
