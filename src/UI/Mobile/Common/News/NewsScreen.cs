/*
 * News screen whose back button runs the window's back behaviour. Each show re-initializes the
 * news component and then marks the news as read through NewsManager.
 */
using MW2.Menu.MainTab.Components;
using MW2.UI.Mobile.Components;
using MW2.Managers;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Common.News
{
    public class NewsScreen : NewsScreenBase
	{
		private ButtonComponent backButton;
		private NewsComponent newsComponent;

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out backButton);
			backButton.SetCallback(events.backButtonBehaviour.Call);

			this.GetLayoutComponent(out newsComponent);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			newsComponent.Init();
			
			NewsManager.SetRead();
		}
	}
}
