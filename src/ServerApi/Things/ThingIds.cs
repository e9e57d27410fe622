namespace MW2.ServerApi.Things
{
	/// <summary>
	/// The server's thing types, as sent in ThingTO.type.
	/// </summary>
	public static class ThingIds
	{
		public const string CampaignEpisode1AllComplete = "CampaignEpisode1AllComplete";
		public const string Season = "Season";
		public const string Custom = "Custom";
		public const string Streamer = "Streamer";
		public const string Avatars = "Avatars";
	}
}
