namespace AssetBundlesModule
{
	/// <summary>
	/// Groups of loaded resources that the window resources unload together: before a battle
	/// loads, after it ends, and when the campaign map closes.
	/// </summary>
	public enum ResourceGroupTag : byte
	{
		BeforeBattle   = 0,
		AfterBattle    = 1,
		CampaignClosed = 2,
	}
}
