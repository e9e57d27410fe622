/*
 * Drives a scrollable campaign map. Init hooks a one-shot callback onto each cell, runs every
 * point through its setup passes, and can center the view. Centering goes to the first point
 * reporting IsCurrent. If there is none, it restores a scroll position saved per group in
 * PlayerPrefs, then subscribes OnScrollChanged so later scrolling keeps saving it. Tweens are
 * cancelled when hiding begins, and the scroll listener is removed when hiding ends. AnimateMap
 * plays a staggered reveal of the points while scrolling across the map and back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using MW2.Database;
using MW2.Managers;
using MW2.UI.Mobile.Campaign.Campaign.Components;

namespace MW2.Menu.CampaignTab.Components.Map
{
	public class MapComponent : WindowComponent, ILayoutController
    {
		[Header("Map Component")]
		public UnityEngine.UI.Windows.Extensions.ScrollRect scrollRect;
		public RectTransform viewportRect;
		public Transform mapScaler;
		public PointComponent[] points;
		public PointComponent startPoint;
		public CellComponent[] cells;
		public CampaignMapInfo campaignMapInfo;
		public float centerMapDuration = 0.5f;
		public LinkerComponent infoLinker;
		private MapInfoComponent info;

		public float animateMapPointDelayStep = 0.1f;
		public float animateMapScrollTime = 5f;
		public float animateMapScrollTimeBack = 2f;
		public float animateMapScrollTimeDelay = 1f;

		/// <summary>
		/// Stored by Init and read only there, to decide whether to center right away.
		/// </summary>
		private bool centerMap;

        private Action<CampaignMapInfo, PointComponent> onMapClick;

		public void SetScale(float scale)
		{
			this.mapScaler.localScale = new Vector3(scale, scale, 1f);
		}

		/// <summary>
		/// Each pass runs over all points before the next pass starts: Init, then LateInit, then
		/// Reset, then ShowAnimation. The order of these passes is kept as written.
		/// </summary>
		public void Init(CampaignMapInfo campaignMapInfo, Action<CellComponent> onCellShown, Action<CampaignMapInfo, PointComponent> onMapClick, bool centerMap)
		{
			this.centerMap = centerMap;
			this.onMapClick = onMapClick;
			this.campaignMapInfo = campaignMapInfo;

			this.infoLinker.Get<MapInfoComponent>(ref this.info);
			this.info.SetInfo(campaignMapInfo);

			for (int i = 0; i < this.cells.Length; ++i) {
				var ii = i;
				// The callback is declared before it is assigned so that the lambda can unregister
				// itself. onCellShown then fires once per cell, on its first OnShowEnd.
				System.Action callback = null;
				callback = () => {
					WindowSystem.GetEvents().Unregister<WindowComponent>(this.cells[ii], WindowEventType.OnShowEnd, callback);
					onCellShown(this.cells[ii]);
				};
                WindowSystem.GetEvents().Register<WindowComponent>(this.cells[ii], WindowEventType.OnShowEnd, callback);
			}

			for (int i = 0; i < this.points.Length; ++i) {
                var point = this.points[i];
				// A point's click is forwarded with this map's info. The second callback centers
				// on that point with a tween rather than instantly.
				point.Init(this.campaignMapInfo, p => {

					this.onMapClick(this.campaignMapInfo, p);

				}, x => {

					this.CenterTo(x, false);

				});
			}

			for (int i = 0; i < this.points.Length; ++i)
			{
				var point = this.points[i];
				point.LateInit();
			}

			for (int i = 0; i < this.points.Length; ++i) {

				var point = this.points[i];
				point.Reset();

			}

			for (int i = 0; i < this.points.Length; ++i)
			{
				var point = this.points[i];
                // Every point except the current one gets ShowAnimation(true), all with zero
                // delay.
                point.ShowAnimation(!point.IsCurrent(), 0f);
			}

			if (this.centerMap == true) {

				this.CenteringMap();

			}
		}

		public override void OnDeinit(System.Action callback)
		{
			base.OnDeinit(callback);

			// CenteringMap and OnScrollChanged read campaignMapInfo.groupId, so they depend on
			// Init being run again after this.
			this.onMapClick = null;
			this.campaignMapInfo = null;
		}

		public override void OnHideBegin()
		{
			base.OnHideBegin();

			// CenterTo and AnimateMap tag their tweens with scrollRect, and AnimateMap's tweens
			// also target this component. Both removals are made here.
			TweenerGlobal.instance.removeTweens(this);
			TweenerGlobal.instance.removeTweens(this.scrollRect);
		}

		public override void OnHideEnd()
		{
			base.OnHideEnd();

			this.scrollRect.onValueChanged.RemoveListener(this.OnScrollChanged);
		}

		private void UpdateScrollRect()
		{
			if (this == null) {

				return;

			}
			// force position invalidate fix
			this.scrollRect.normalizedPosition = -this.scrollRect.normalizedPosition;
			// Negating twice restores the value, for example (0.3, 1) to (-0.3, -1) and back to
			// (0.3, 1). The position still passes through the setter twice.
			this.scrollRect.normalizedPosition = -this.scrollRect.normalizedPosition;
		}

		/// <summary>
		/// Every layout pass re-centers the map through these two ILayoutController callbacks.
		/// </summary>
		public void SetLayoutHorizontal()
		{
			this.CenteringMap();
		}

	    public void SetLayoutVertical()
		{
			this.CenteringMap();
		}

		private void CenteringMap()
		{
			if (this == null) {

				return;

			}
			var found = false;
			// Only the first current point is used.
			for (int i = 0; i < this.points.Length; ++i) {

				var point = this.points[i];
				if (point.IsCurrent() == true) {

					this.CenterTo(point, true);
					found = true;
					break;

				}

			}

			if (found == false) {

				Vector2 anchoredPos;
				// The keys match the ones OnScrollChanged writes. The defaults (0, 1) put the view
				// at the top-left in ScrollRect terms. Clamp01 pulls any stored value back into
				// 0..1.
				anchoredPos.x = Mathf.Clamp01(PlayerPrefs.GetFloat(string.Format("CampaignTabScreen.Group.{0}.ScrollX", this.campaignMapInfo.groupId), 0f));
				anchoredPos.y = Mathf.Clamp01(PlayerPrefs.GetFloat(string.Format("CampaignTabScreen.Group.{0}.ScrollY", this.campaignMapInfo.groupId), 1f));

				this.scrollRect.normalizedPosition = anchoredPos;

				this.UpdateScrollRect();

			}

			// The listener is removed before it is added, so repeated centering from layout passes
			// never stacks duplicate listeners.
			this.scrollRect.onValueChanged.RemoveListener(this.OnScrollChanged);
			this.scrollRect.onValueChanged.AddListener(this.OnScrollChanged);
		}

		public void CenterTo(MapBaseInfo mapInfo, bool immediately)
		{
			if (mapInfo == null) return;

			var point = this.points.FirstOrDefault(x => x.map == mapInfo);
			if (point != null) {

				this.CenterTo(point, immediately);

			}
		}

		/// <summary>
		/// The target is the point's local position negated and divided by the scaler's x scale.
		/// For example, a point at (200, 100) with scale 2 gives a content position of (-100, -50).
		/// In the immediate branch the content snaps first, so the tween runs from pos to pos. It
		/// still clamps each frame and calls UpdateScrollRect at the end.
		/// </summary>
		public void CenterTo(PointComponent point, bool immediately)
		{
			var parentScale = this.mapScaler.localScale.x;
			var localPos = point.GetRectTransform().localPosition;

			var pos = new Vector2(-localPos.x, -localPos.y) * (1f / parentScale);

			if (immediately == true) {

				this.scrollRect.content.anchoredPosition = pos;

				TweenerGlobal.instance.removeTweens(this.scrollRect);

				TweenerGlobal.instance
					.addTweenAnchoredPosition(this.scrollRect.content, this.centerMapDuration, this.scrollRect.content.anchoredPosition, pos)
					.tag(this.scrollRect)
					.onUpdate((rect, value) => {

						if (this == null) {

							return;

						}

						// Keeps normalizedPosition inside 0..1 on every tween frame.
						this.scrollRect.normalizedPosition = new Vector2(Mathf.Clamp01(this.scrollRect.normalizedPosition.x), Mathf.Clamp01(this.scrollRect.normalizedPosition.y));

					})
					.onComplete(() => {

						this.UpdateScrollRect();

					});

			} else {

				TweenerGlobal.instance.removeTweens(this.scrollRect);

				TweenerGlobal.instance
					.addTweenAnchoredPosition(this.scrollRect.content, this.centerMapDuration, this.scrollRect.content.anchoredPosition, pos)
					.tag(this.scrollRect)
					.onUpdate((rect, value) => {

						if (this == null) {

							return;

						}

						this.scrollRect.normalizedPosition = new Vector2(Mathf.Clamp01(this.scrollRect.normalizedPosition.x), Mathf.Clamp01(this.scrollRect.normalizedPosition.y));

					})

					.onComplete(() => {

						this.UpdateScrollRect();

					});

			}

		}

		/// <summary>
		/// Refreshes each point's state, then replays the same show pass that Init uses.
		/// </summary>
		public void UpdatePoints()
		{
			for (int i = 0; i < this.points.Length; ++i) {

				var point = this.points[i];
				point.UpdatePoint();

			}

			for (int i = 0; i < this.points.Length; ++i)
			{
				var point = this.points[i];
                point.ShowAnimation(!point.IsCurrent(), 0f);
			}
		}

		/// <summary>
		/// Point delays grow by animateMapPointDelayStep, for example 0, 0.1, 0.2. The view then
		/// scrolls horizontally from 0 to 1, pauses, and scrolls from 1 back to 0, with the
		/// content's y pinned to 0 throughout.
		/// </summary>
		public void AnimateMap()
		{
			var delay = 0f;
			for (int i = 0; i < this.points.Length; ++i) {

				var point = this.points[i];
				point.ShowAnimation(false, delay);

				delay += this.animateMapPointDelayStep;

			}

			var tag = this.scrollRect;

			TweenerGlobal.instance.removeTweens(tag);

			TweenerGlobal.instance
				.addTween(this, this.animateMapScrollTime, 0f, 1f)
				.tag(tag)
				.onUpdate((_, value) => {

					scrollRect.horizontalNormalizedPosition = value;

					this.scrollRect.content.anchoredPosition = new Vector2(this.scrollRect.content.anchoredPosition.x, 0f);

				})
				.onComplete(() => {

					// A tween from 0 to 0 moves nothing and only serves as a pause of
					// animateMapScrollTimeDelay.
					TweenerGlobal.instance
						.addTween(this, this.animateMapScrollTimeDelay, 0f, 0f)
						.tag(tag)
						.onComplete(() => {

							TweenerGlobal.instance
								.addTween(this, this.animateMapScrollTimeBack, 1f, 0f)
								.tag(tag)
								.onUpdate((_, value) => {

									scrollRect.horizontalNormalizedPosition = value;

									this.scrollRect.content.anchoredPosition = new Vector2(this.scrollRect.content.anchoredPosition.x, 0f);

								})
								.onComplete(() => {
								});

						});

				});
		}

		public PointComponent GetFirstPoint()
		{
			return this.points.FirstOrDefault();
		}

		/// <summary>
		/// Falls back to the first point, and gives null when the array is empty.
		/// </summary>
		public PointComponent GetFirstActivePoint()
		{
			PointComponent point = null;
			if (this.points != null) {
				point = this.points.FirstOrDefault(x => x.IsCurrent());
			}

			if (point == null)
				point = this.GetFirstPoint();
			return point;
		}

		/// <summary>
		/// The argument is ignored; the current normalizedPosition is saved under this group's keys
		/// for CenteringMap to restore.
		/// </summary>
		void OnScrollChanged(Vector2 value)
		{
			var pos = this.scrollRect.normalizedPosition;

			PlayerPrefs.SetFloat(string.Format("CampaignTabScreen.Group.{0}.ScrollX", this.campaignMapInfo.groupId), pos.x);
			PlayerPrefs.SetFloat(string.Format("CampaignTabScreen.Group.{0}.ScrollY", this.campaignMapInfo.groupId), pos.y);
		}
	}
}
