namespace MW2.User
{
	public enum State : byte
	{
		Offline = 0,  //Client is's really offline
		Online,       //Default state client online
		Menu,         //Client in the main menus
		Loading,      //Setup battle
		Game          //In battle
	}
	
	/// <summary>
	/// Implicit values: InSteamClient is 1, through InMultiplayer at 7.
	/// </summary>
	public enum WhereIs:byte
	{
		Offline         = 0,		            //Client is's really offline
		InSteamClient,
		InLobby, 								//In OnlineLobbyScreen menu
		InReplay, 								//Watching a replay
		InCampaign, 							//In the campaign
		InTutorial, 							//In the tutorial
		InSkirmish, 							//In the skirmish game
		InMultiplayer 							//In the multiplayer
	}
	
	/// <summary>
	/// Bit flags for a user, tested with ILocalProfile.HasFlag.
	/// </summary>
	public enum UserFlags
	{
		None               = 0,
		RateUs             = 1 << 0,
		Admin              = 1 << 1,
		CampaignEpisode1   = 1 << 2,
		CampaignEpisode2   = 1 << 3,
		CampaignEpisode3   = 1 << 4,
		CampaignEpisode4   = 1 << 5,
		EnergyUnlim        = 1 << 6,
		Gold               = 1 << 7,
		Royal              = 1 << 8
	}
	
	/// <summary>
	/// Undefined 0 means no variant is assigned; A to F are 1 to 6.
	/// </summary>
	public enum TestVariant : int
	{
		Undefined  = 0,
		A          = 1,
		B          = 2,
		C          = 3,
		D          = 4,
		E          = 5,
		F          = 6,
	}
}
