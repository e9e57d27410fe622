/*
 * Console screen hosting the tabbed library menu. On show, the background lock is shown only when
 * a GameplayScreen is open. The console keys get a back button and a vertical selector over the
 * tab menu's navigation. Back flows to the main console, or only hides this screen when it was
 * opened over gameplay, so the game stays underneath.
 */
namespace MW2.UI.Consoles.Common.Library
{
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Modules;
	using MW2.UI.BattlePreparing;
	using MW2.Managers.Replays;
	using MW2.UI.Gameplay.Gameplay;
	using MW2.UI.Consoles.Common.Library.Components;
	
	public class LibraryScreen : Common.Library.LibraryScreenBase, UnityEngine.UI.Windows.Modules.IConsoleSelector
	{
		private TabsLibraryComponent menu;
		
		public override void OnInit()
		{
			base.OnInit();
			
			this.GetLayoutComponent<TabsLibraryComponent>(out this.menu, LayoutTag.NONE);
		}

		public override void OnBackButtonAction()
		{
			base.OnBackButtonAction();

			var gameplay = WindowSystem.FindOpened<GameplayScreen>();
			if (gameplay == null)
			{
				this.FlowHideMainConsole();
			}
			else
			{
				this.Hide();
			}
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			var gameplay = WindowSystem.FindOpened<GameplayScreen>();
			if (gameplay == null)
			{
				var backgroundLock = this.GetModule<BackgroundLock>();
				backgroundLock.Hide();
			}
			else
			{
				var backgroundLock = this.GetModule<BackgroundLock>();
				backgroundLock.Show();
			}

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);
				consoleKeys.AddBackButton();

				consoleKeys.RegisterInput(() => {
					consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
				});
				
				consoleKeys.RegisterNoInput(() => {
				});
				
				consoleKeys.ChangeInput();
			}

			var noConsoleKeys = this.GetModule<NoConsoleKeys>();
			if (noConsoleKeys != null)
			{
				noConsoleKeys.SetBackCallback(null);
			}
		}

		/// <summary>
		/// Navigation comes from the tab menu, so the selector starts on its tab buttons.
		/// </summary>
		public IWindowNavigation GetNavigationDefault()
		{
			return this.menu.GetNavigationDefault();
		}
	}
}
