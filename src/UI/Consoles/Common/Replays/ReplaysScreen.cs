/*
 * Console screen listing replays through ReplaysComponent. On show it rebuilds the console keys
 * with action and back and hides the selector until the input callback adds and shows it. It then
 * refreshes the list. Choosing an entry marks it as stored on the server and opens WaitingScreen
 * with it. Back always flows to the main console, with no gameplay check.
 */
namespace MW2.UI.Consoles.Common.Replays
{
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	using MW2.UI.Consoles.Profile.Replays.Components;
	using UnityEngine.UI.Windows.Extensions;
	using MW2.UI.Consoles.Profile.Replays;
	using UnityEngine.UI.Windows.Modules;
	using MW2.UI.Gameplay.Gameplay.Components;
	using MW2.Managers.Replays;
	using MW2.UI.BattlePreparing.Waiting;
	
	public class ReplaysScreen : ReplaysScreenBase, UnityEngine.UI.Windows.Modules.IConsoleSelector
	{
		private ReplaysComponent replays;
		
		public override void OnInit()
		{
			base.OnInit();
			
			this.GetLayoutComponent<ReplaysComponent>(out this.replays, LayoutTag.NONE);
		}
		
		public override void OnBackButtonAction()
		{
			base.OnBackButtonAction();

			this.FlowHideMainConsole();
		}
		
		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			var consoleKeys = this.GetModule<ConsoleKeys>();
			if (consoleKeys != null)
			{
				consoleKeys.Clear(true);
				consoleKeys.AddAction();
				consoleKeys.AddBackButton();

				consoleKeys.RegisterInput(() => {
					consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
					consoleKeys.ShowSelector(this.GetNavigationDefault(), false);
				});
				
				consoleKeys.RegisterNoInput(() => {
				});
				
				// Instead of calling ChangeInput as the other screens do, the selector is hidden
				// here; the input callback above is what shows it again.
				consoleKeys.HideSelector();
			}

			var noConsoleKeys = this.GetModule<NoConsoleKeys>();
			if (noConsoleKeys != null)
			{
				noConsoleKeys.SetBackCallback(null);
			}

			this.UpdateAll();
		}

		public IWindowNavigation GetNavigationDefault()
		{
			return this.replays.GetNavigationDefault();
		}

		public void UpdateAll()
		{
			this.replays.SetInfo(null, (historyItem) => {

				this.DoShowReplay(historyItem);
			});
		}

		private void DoShowReplay(MW2.ServerApi.HistoryListTO.HistoryItem historyItem)
		{
			// The item passed in is changed in place before the hand-off, so WaitingScreen
			// receives it already marked as a server replay.
			historyItem.storageType = ReplayStorageBase.StorageType.Server;
			WindowSystem.Show<WaitingScreen>(x => x.OnParametersPass(historyItem));
		}
	}
}
