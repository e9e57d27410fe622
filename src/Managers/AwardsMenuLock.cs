/*
 * Byte-sized bit set of the menu sections an awards lock can cover.
 */
using MW2.Database;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.Services;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers
{
	/// <summary>
	/// Six single bits from 1 to 32; all locks together make 63, well within the byte base.
	/// </summary>
	public enum AwardsMenuLock : byte
	{
		None                   = 0,
		MultiplayerRating      = 1 << 0, 
		MultiplayerVersusAI    = 1 << 1,
		MultiplayerCustom	   = 1 << 2,
		Tournaments            = 1 << 3,
		Clans                  = 1 << 4,
		Teams                  = 1 << 5,
	}
}
