namespace Stores
{
	/// <summary>
	/// Base of the store services that PurchasesManager uses (NullStoreService). All the store
	/// work, the engine's purchasing included, is in MW2.Managers.StoreService; a purchase only
	/// succeeds when the store reports it.
	/// </summary>
	public abstract class StoreService : MW2.Managers.StoreService
	{
	}
}
