namespace MW2.Database
{
	/// <summary>
	/// One kind of thing (trophy) of the profile, found by its server type: the prefabs that show
	/// it (resource paths) and the classes of its data, the server one (classTypeTO) and the game
	/// one built from it (classType).
	/// </summary>
	public class ThingInfo : DatabaseItem<ThingInfo>
	{
		public string type;
		public string view;
		public string viewSingle;
		public string classTypeTO;
		public string classType;
	}
}
