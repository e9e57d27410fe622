/*
 * An empty MenuContainer subclass that serves as the base type of the chat screen.
 */
namespace MW2.UI.Menu.Chat {

	using MW2.Managers;
	using ME;
	using UnityEngine;
	using UnityEngine.SocialPlatforms;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Extensions;

	public class ChatScreenBase : MenuContainer {
		
	}

}
