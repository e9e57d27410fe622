/*
 * Runs the invite callback passed in OnParametersPass whenever the layout's hot key fires; the
 * key's direction and pressed state are ignored. The console keys show only a back button.
 */
namespace MW2.UI.Consoles.LocalMultiplayer.AddLocalPlayer
{
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using MW2.UI.Input;
	using UnityEngine.UI.Windows.Modules;
	
	public class AddLocalPlayerScreen : AddLocalPlayerScreenBase
	{
		private HotKeyComponent hotKey;

		private System.Action onInvite;

		public void OnParametersPass(System.Action onInvite)
		{
			this.onInvite = onInvite;
		}

		public override void OnInit()
		{
			this.GetLayoutComponent<HotKeyComponent>(out this.hotKey, LayoutTag.NONE);

			// Bound once at init, while onInvite is read at call time, so a later OnParametersPass
			// takes effect without rebinding.
			this.hotKey.SetCallback(this.OnAddLocalPlayer);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);
				consoleKeys.AddBackButton();
			}
		}

		private void OnAddLocalPlayer(Vector2 dir, bool pressed)
		{
			if (this.onInvite != null) this.onInvite.Invoke();
		}
	}
}
