/*
 * Subclass of StoreService that adds nothing of its own; PurchasesManager.Initialize creates one
 * as its store service.
 */
namespace MW2.Managers
{
	public class NullStoreService : StoreService
	{
		public NullStoreService()
		{
		}
	}
}
