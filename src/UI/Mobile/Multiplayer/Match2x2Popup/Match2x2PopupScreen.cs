/*
 * Popup window hosting Match2x2Component. Parameters are passed before showing. On show it
 * installs a disconnect handler, sets up console keys, and hands the client type, parameters and
 * DoBattle to the component. DoBattle marks a manual start, hides, then runs onBattle. A
 * disconnect while visible destroys the room, raises a kicked error and hides.
 */
using MW2.UI.Menu;
using System;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.UI.Mobile.Multiplayer.Match2x2Popup.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;
using Parameters = MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters;
using MW2.ServerApi;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Mobile.Multiplayer.Match2x2Popup {
	public class Match2x2PopupScreen : Match2x2PopupScreenBase {
		public Match2x2Component matchComponent;
		
		// states
		private MultiplayerCustomTab.ClientType clientType;
		private Parameters parameters;
		private Action onBattle;

		/// <summary>
		/// Tells OnHideBegin whether hiding came from DoBattle.
		/// </summary>
		private bool manualStart = false;
		#region Methods
		public void OnParametersPass( MultiplayerCustomTab.ClientType clientType, Parameters parameters, Action onBattle ) {
			this.clientType = clientType;
			this.parameters = parameters;
			this.onBattle = onBattle;
		}

		public override void OnInit() {
			base.OnInit();
			this.GetLayoutComponent( out matchComponent );
		}

		public override void OnShowBegin() {
			base.OnShowBegin();

			manualStart = false;

			MultiplayerManager.SetOnDisconnectFromServer( OnDisconnected );

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if ( consoleKeys != null ) {
				consoleKeys.Clear( true );

				consoleKeys.AddAction();
				consoleKeys.AddBackButton();

				consoleKeys.RegisterInput( () => {
					var def = GetNavigationDefault();
					// The default navigation is the play-with-friend button, hidden in the loader
					// and hero states, so the selector is added only while it is visible.
					if ( def.IsVisible() ) {
						consoleKeys.AddSelector( def, ConsoleKeys.Axis.Vertical );
					}
				} );

				consoleKeys.RegisterNoInput( () => {

				} );

				consoleKeys.ChangeInput();
			}

			var noConsole = this.GetModule<NoConsoleKeys>();
			if ( noConsole != null ) {
				noConsole.SetBackCallback( null );
			}

			matchComponent.SetInfo( clientType, parameters, DoBattle );
		}

		public override void OnHideBegin() {
			base.OnHideBegin();

			// The disconnect handler is cleared only when hiding was not a manual start.
			if ( !manualStart ) {
				MultiplayerManager.SetOnDisconnectFromServer( null );
			}
		}

		public void ShowHeroes() {
			matchComponent.ShowHeroes();
		}

		private void OnDisconnected() {
			// Disconnects are ignored while the popup is hidden.
			if ( !IsVisible() ) {
				return;
			}

			CustomGameManager.DestroyCurrentRoom();

			// call message
			GameManager.RaiseError( new ResponseData<ModelTO >() { error = new Error() { code = ErrorCode.CUSTOM_KICKED } }, false );

			Hide();
		}

		public IWindowNavigation GetNavigationDefault() {
			return matchComponent.GetDefaultNavigation();
		}

		public void DoBattle() {
			// Set before Hide so that OnHideBegin sees the manual start.
			manualStart = true;
			Hide();

			if ( onBattle != null ) {
				onBattle();
			}
		}
		#endregion
	}
}
