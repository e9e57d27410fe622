/*
 * Avatars console screen that gets its customization component once at init. On each show it
 * rebuilds the console key bindings so that the vertical selector starts from that component's
 * default navigation target.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.Profile.Avatars
{
	public class AvatarsScreen : global::MW2.UI.Consoles.Profile.Avatars.AvatarsScreenBase, UnityEngine.UI.Windows.Modules.IConsoleSelector
	{
		private global::MW2.Menu.ProfilePopup.Components.CustomizationComponent customizationComponent;

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out this.customizationComponent, LayoutTag.Default);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear();
				consoleKeys.AddAction();
				consoleKeys.AddBackButton();
				consoleKeys.RegisterInput(() =>
				{
					// This runs only when input is registered, and it relies on OnInit having
					// already filled customizationComponent.
					consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
				});
				consoleKeys.RegisterNoInput(() =>
				{
				});
				consoleKeys.ChangeInput();

				// The back callback is cleared only inside the ConsoleKeys check, so when that
				// module is absent NoConsoleKeys is left untouched.
				var noConsoleKeys = this.GetModule<NoConsoleKeys>();
				if (noConsoleKeys != null)
				{
					noConsoleKeys.SetBackCallback(null);
				}
			}
		}

		public UnityEngine.UI.Windows.IWindowNavigation GetNavigationDefault()
		{
			return this.customizationComponent.GetNavigationDefault();
		}

	}
}
