namespace MW2.Database
{
	using UnityEngine.UI.Windows;

	/// <summary>
	/// One kind of thing (trophy) of the profile, found by its server type: the prefabs that show
	/// it and the classes of its data, the server one (classTypeTO) and the game one built from it
	/// (classType).
	/// </summary>
	public class ThingInfo : DatabaseItem<ThingInfo>
	{
		public string type;
		public ResourceAuto view;
		public ResourceAuto viewSingle;
		public string classTypeTO;
		public string classType;
	}
}
