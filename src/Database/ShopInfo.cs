namespace MW2.Database
{
	/// <summary>
	/// Database record that maps a shop entry to a product by clientId.
	/// </summary>
	public class ShopInfo : DatabaseItemBaseInfo<ShopInfo>
	{
		/// <summary>
		/// Идентификатор продукта.
		/// </summary>
		public int clientId;
	}
}
