/*
 * Statistics block with a loader. Reset shows the loader and hides the grid. SetInfo fills the
 * grid from the profile's stat, shows it with a forced, animation-reset appearance and hides the
 * loader. It relies on the grid that OnInit resolves.
 */
using MW2.Managers;
using MW2.Menu.ProfilePopup.Components.Statistic;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Menu.TopMenu.Components {
	public class ProfilePanelStatsComponent : WindowComponent {

		[UnityEngine.Header("Profile Panel Stats Component")]
		public LinkerComponent gridLinker;
		GridComponent grid;

		public LinkerComponent loader;

		public override void OnInit() {
			base.OnInit();
			this.gridLinker.Get(ref this.grid);
		}

		public void SetInfo(IProfile userInfo) {
			this.grid.SetInfo(userInfo.stat);
			this.gridLinker.Show(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceForced().ReplaceResetAnimation());
			this.loader.Hide();
		}

		public void Reset() {
			this.loader.Show();
			this.gridLinker.Hide(true);
		}
	}
}
