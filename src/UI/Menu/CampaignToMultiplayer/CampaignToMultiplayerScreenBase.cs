/*
 * An empty MenuContainer subclass that serves as the base type of the campaign-to-multiplayer
 * screen.
 */
namespace MW2.UI.Menu.CampaignToMultiplayer {

	using MW2.UI.Components;
	using MW2.UI.Menu.Chat.Components;
	using ME;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Extensions;

	public class CampaignToMultiplayerScreenBase : MenuContainer {
		
	}
	
}
