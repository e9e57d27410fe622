/*
 * Fills a carousel with one ItemComponent per campaign map group that CampaignManager returns. The
 * fill is wrapped in BeginLoad and EndLoad. Each item's play button calls the caller's onClick
 * with that item's own group.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Managers;
using MW2.Database;

namespace MW2.Menu.CampaignTab.Components.Groups
{
	public class GridComponent : UnityEngine.UI.Windows.Components.CarouselComponent
	{
		public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey keyProgress;

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			this.Refresh();
		}

		public void Refresh()
		{
		}

		/// <summary>
		/// Hides the base GetFirst with `new` and returns the item at index 0 as IWindowNavigation.
		/// </summary>
		public new IWindowNavigation GetFirst()
		{
			return this.GetItem<IWindowNavigation>(0);
		}

		public bool IsEnabled(CampaignMapInfo info)
		{
			return CampaignManager.IsOpened(info);
		}

		public void Init(System.Action<CampaignMapInfo> onClick)
		{
			var items = CampaignManager.GetCampaignMapInfoGroups();

			this.BeginLoad();

			SetItemsAsync(items.Length, () => {

				this.EndLoad();

			}, (ItemComponent item, int index) => {

				// The lambda captures `index`, so each button reports the group it was built for
				// and not the last one in the loop.
				item.SetInfo(items[index], () => {

					onClick(items[index]);

				});

			});
		}
	}
}
