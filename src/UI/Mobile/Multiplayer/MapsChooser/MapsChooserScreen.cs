/*
 * Map selection screen. The caller passes the candidate maps and a callback before showing, and
 * each show rebuilds the list asynchronously with one button per map, showing its title and
 * preview. Pressing a button reports that map's id to the callback.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.ServerApi;
using System;
using UnityEngine;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.MapsChooser {
	public class MapsChooserScreen : MapsChooserScreenBase {
		private ButtonComponent backButton;
		private ListComponent list;

		private MultiplayerManager.Matching.Parameters.Map[] maps;
		private Action<int> callback;

		#region Methods
		public void OnParametersPass( MultiplayerManager.Matching.Parameters.Map[] maps, Action<int> callback ) {
			this.maps = maps;
			this.callback = callback;
		}

		public override void OnInit() {
			base.OnInit();

			this.GetLayoutComponent( out backButton );
			backButton.SetCallback( events.backButtonBehaviour.Call );

			this.GetLayoutComponent( out list );
		}

		public override void OnShowBegin() {
			base.OnShowBegin();

			SetInfo( maps, callback );
		}
		
		public void SetInfo( MultiplayerManager.Matching.Parameters.Map[] maps, Action<int> callback ) {
			list.BeginLoad();
			// EndLoad runs from the completion callback once the items have been set up, closing
			// the BeginLoad above.
			list.SetItemsAsync<ButtonComponent>( maps.Length, () => {
				list.EndLoad();
			}, ( item, index ) => {
				MapBaseInfo mapInfo = MapsManager.instance.LoadMap( maps[ index ].id );
				item.SetText( mapInfo.title );
				item.SetImage( mapInfo.preferences.preview );
				item.SetCallback( () => {
					// The closure captures index, so each button reports its own map's id rather
					// than the last one.
					callback( maps[ index ].id );
				} );
			} );
		}
		#endregion
	}
}
