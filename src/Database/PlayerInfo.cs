/*
 * Server-backed database entry for a player: neutral flag, player color and a flag resource read
 * as a sprite.
 */
namespace MW2.Database {

	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Plugins.GameData;
	
	public class PlayerInfo : DatabaseServerItem<PlayerInfo> {
		
		[Header("Base properties")]
		public bool isNeutral;
		public RaceInfo.PlayerColor color;
		public ResourceAuto flagResource;
		
		public Sprite flag { get { return this.flagResource.GetDirectRef<Sprite>(); } }

	}

}
