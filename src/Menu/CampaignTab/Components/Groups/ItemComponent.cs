/*
 * Shows one campaign map group in a carousel: its title, image, progress and stars, plus a play
 * button enabled when the group is opened. SetInfo stores the group and attaches the click
 * callback, then calls Refresh, which reads everything from the stored group. The carousel sets
 * draw order and fade through the two interface methods.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using MW2.Managers;
using MW2.Database;
using MW2.UI.Mobile.Campaign.Campaign.Components;

namespace MW2.Menu.CampaignTab.Components.Groups
{
	public class ItemComponent : WindowComponent, ICarouselItemAlpha, ICarouselItemCanvas
	{
		public ImageComponent image;
		public TextComponent caption;
		public TextComponent progressValue;
		public ProgressComponent progressSlider;
		public LinkerComponent stars;
		public ButtonComponent playButton;
		public CanvasLinker canvasLinker;
		public CanvasGroup canvasGroup;

		private CampaignMapInfo mapInfoGroup;

		void ICarouselItemCanvas.SetSiblingIndex(int index)
		{
			this.canvasLinker.orderDelta = index;
			this.canvasLinker.UpdateOrderDelta();
		}

		void ICarouselItemAlpha.SetCarouselAlpha(float value)
		{
			this.canvasGroup.alpha = value;
		}

		public void Refresh()
		{
			this.caption.SetText(this.mapInfoGroup.title);
			this.image.SetImage(this.mapInfoGroup.image);

			var progress = CampaignManager.GetCampaignMapProgress(this.mapInfoGroup);

			// Zero progress hides the slider and the stars and skips their update. Any positive
			// value shows them. For example, 0.456 is shown as 46 through RoundToInt(45.6).
			this.progressSlider.ShowHide(progress > 0f);
			this.stars.ShowHide(progress > 0f);

			if (progress > 0f) {

				this.progressValue.SetValue(Mathf.RoundToInt(progress * 100f));
				this.progressSlider.SetValue(progress);

				this.stars.GetAsync<StarsComponent>(asset => {

					// The stars asset can arrive after this item is destroyed. Unity's overloaded
					// equality reports a destroyed component as null, so the callback stops there.
					if (this == null) {

						return;

					}

					asset.SetInfo(this.mapInfoGroup);

				});

			}

			this.playButton.SetEnabledState(CampaignManager.IsOpened(this.mapInfoGroup));
		}

		/// <summary>
		/// The group must be stored before Refresh runs, since Refresh reads every value from
		/// mapInfoGroup.
		/// </summary>
		public void SetInfo(CampaignMapInfo mapInfoGroup, System.Action onClick)
		{
			this.mapInfoGroup = mapInfoGroup;

			this.playButton.SetCallback(onClick);
			this.Refresh();
		}
	}
}
