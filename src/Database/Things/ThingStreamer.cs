namespace MW2.Database.Things
{
	using MW2.ServerApi.Things;

	/// <summary>
	/// A streamer's showcase: the channel's url; button is the localization key of the caption of
	/// the button that opens it.
	/// </summary>
	public class ThingStreamer : ThingDataBase
	{
		public string url;
		public string button = "Trophies|Streamer|Button";

		public ThingStreamer(ThingStreamerTO data)
		{
			this.url = data.u;
		}
	}
}
