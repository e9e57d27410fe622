/*
 * Edits a working copy of the user's settings and writes it back. On show, tempSettings is copied
 * from UsersManager.instance.settings and handed to SettingsComponent, with DoChange as the change
 * callback. Any change that makes the copy differ from the stored settings is copied back, applied
 * and saved at once. Back checks once more before leaving, then returns to the main console, or
 * only hides when a GameplayScreen is open.
 */
namespace MW2.UI.Consoles.Common.Settings
{
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Modules;
	using MW2.Menu.Settings.Components;
	using MW2.Managers;
	using MW2.UI.Gameplay.Gameplay;
	using UnityEngine.UI.Windows.Components;
	using MW2.User;
	
	public class SettingsScreen : SettingsScreenBase
	{
		private SettingsComponent settingsComponent;
		
		/// <summary>
		/// Working copy created fresh in each OnShowBegin. OnBackButtonAction reads it, so back
		/// must follow a show.
		/// </summary>
		private MW2.User.Settings tempSettings;

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent<SettingsComponent>(out this.settingsComponent, LayoutTag.NONE);

			var backgroundLock = this.GetModule<BackgroundLock>();
			// Set once at init so the lock does not appear by itself; OnShowBegin then shows or
			// hides it depending on whether gameplay is open.
			backgroundLock.showOnStart = false;
		}

		public override void OnBackButtonAction()
		{
			base.OnBackButtonAction();

			var hasChanges = !this.tempSettings.IsEqualsTo(UsersManager.instance.settings);
			
			if (hasChanges == true)
			{
				this.DoSave();
			}
			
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

			// The copy lets IsEqualsTo detect edits against the stored settings, and it drops
			// unsaved edits from an earlier opening.
			this.tempSettings = new MW2.User.Settings(UsersManager.instance.settings);
			
			this.settingsComponent.SetInfo(this.tempSettings, this.DoChange);

			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);
				consoleKeys.AddAction();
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

		public IWindowNavigation GetNavigationDefault()
		{
			return this.settingsComponent.GetNavigationDefault();
		}

		public void DoChange()
		{
			var hasChanges = !this.tempSettings.IsEqualsTo(UsersManager.instance.settings);
			
			if (hasChanges == true)
			{
				this.DoSave();
			}
		}

		/// <summary>
		/// The stored settings are updated first, so Apply and Save both act on the new values.
		/// </summary>
		public void DoSave()
		{
			UsersManager.instance.settings.CopyFrom(this.tempSettings);
			UsersManager.instance.settings.Apply();
			UsersManager.instance.Save();
		}
	}
}
