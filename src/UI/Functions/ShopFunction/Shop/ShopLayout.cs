namespace MW2.UI.Functions.ShopFunction.Shop {

    /// <summary>
    /// Which products the shop window lists.
    /// </summary>
    public enum ShopLayout : byte {

        Gems,
        Campaign,

    }

}
