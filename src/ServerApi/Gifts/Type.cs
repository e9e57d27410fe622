/*
 * Gift kinds: None 0, then Chest 1 through Rating 9 implicitly.
 */
namespace MW2.ServerApi.Gifts
{
	public enum Type
	{
		None = 0,
		Chest,
		Gold,
		Gems,
		Card,
		Soul,
		Avatar,
		Border,
		Trophy,
		Rating
	}
}
