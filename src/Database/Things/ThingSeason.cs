namespace MW2.Database.Things
{
	using MW2.ServerApi.Things;

	/// <summary>
	/// A season trophy: the place reached in that season.
	/// </summary>
	public class ThingSeason : ThingDataBase
	{
		public int place;

		public ThingSeason(ThingSeasonTO data)
		{
			this.place = data.r;
		}
	}
}
