/*
 * A yes or no dialog that offers to go to multiplayer. OPTION_1 is bound to No and OPTION_2 to
 * Yes. Yes asks the open TopMenuScreen to open multiplayer and then hides the dialog; No only
 * hides it.
 */
namespace MW2.UI.Menu.CampaignToMultiplayer {

	using MW2.Database;
	using MW2.UI.Menu.TopMenu;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	using UnityEngine.UI.Windows.Modules;

	public class CampaignToMultiplayerScreen : CampaignToMultiplayerScreenBase {

		private ButtonComponent buttonNo;
		private ButtonComponent buttonYes;

		public override void OnInit() {

			base.OnInit();

			this.GetLayoutComponent(out this.buttonNo, LayoutTag.OPTION_1);
			this.GetLayoutComponent(out this.buttonYes, LayoutTag.OPTION_2);

			this.buttonNo.SetCallback(this.OnNo);
			this.buttonYes.SetCallback(this.OnYes);

		}

		public override void OnShowBegin() {

			base.OnShowBegin();

			// The console module may be absent. When present, its keys are reset to a back button
			// plus horizontal selection starting at Yes.
			var console = this.GetModule<ConsoleKeys>();
			if (console != null) {

				console.Clear(true);
				console.AddBackButton();
				console.AddSelector(this.buttonYes, ConsoleKeys.Axis.Horizontal);

			}

		}

		private void OnYes() {

			// A TopMenuScreen must be open when Yes is pressed.
			var topMenuScreen = WindowSystem.FindOpened<TopMenuScreen>();
			topMenuScreen.OpenMultiplayer();
			this.Hide();

		}

		private void OnNo() {
			
			this.Hide();
			
		}

	}

}
