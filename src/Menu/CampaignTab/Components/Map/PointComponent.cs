/*
 * Shows one campaign map point as completed, opened or locked, and forwards clicks and navigation
 * focus on it to callbacks. Init stores the campaign info and callbacks, then calls UpdatePoint,
 * which asks CampaignManager for both flags and switches the linker visuals and button state to
 * match. OnShowBegin loads the linkers for the current state and OnHideEnd unloads every linker.
 * LateInit, ShowAnimation, IsCurrent and OnClick all read the flags, so they depend on UpdatePoint
 * having run first. The skirmish subclass adds its own opening and enabling rules inside
 * UpdatePoint.
 */
namespace MW2.Menu.CampaignTab.Components.Map {
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	using MW2.Database;
	using MW2.Managers;
	using System;
	using MW2.UI;

	public class PointComponent : WindowComponent {

		[Header("Point Component")]
		public ButtonComponent button;
		public GameObject fogOfWar;

		public MapBaseInfo map;
		public MapBaseInfo nextMap;

		[Header("Connections")]
		public bool needToCompleteAllPrevious;
		public PointComponent[] next;
		public PointComponent[] prev;
		public PointComponent skirmish;

		[Header("Linkers")]
		public LinkerComponent notCompleted;
		public LinkerComponent completed;
		public LinkerComponent current;
		public LinkerComponent missionMode;
		public LinkerComponent missionNumber;
		public LinkerComponent missionComplexity;

		private bool isOpened;
		private bool isCompleted;

		private CampaignMapInfo campaignInfo;

		private System.Action<PointComponent> onClick;
		private System.Action<PointComponent> onCenterMap;

		public float splinePointsShowTime = 0.5f;

		public MW2.Managers.AIComplexity maxComplexity = MW2.Managers.AIComplexity.Expert;

		public void Init(CampaignMapInfo campaignInfo, System.Action<PointComponent> onClick, System.Action<PointComponent> onCenterMap) {
			
			this.campaignInfo = campaignInfo;
			this.onCenterMap = onCenterMap;
			this.onClick = onClick;
			
			this.UpdatePoint();

		}
		
		public void UpdatePoint() {

			bool enabledState = true;
			
			// A skirmish point stays locked until it is completed, unless the ShowSkirmishMaps
			// preference is non-zero. Its button is also disabled once the overridden IsCompleted
			// reports every tier done.
			this.isOpened = CampaignManager.IsOpened(this.campaignInfo, this);
			this.isCompleted = CampaignManager.IsCompleted(campaignInfo, map);
			if (this is PointSkirmishComponent) {

				if (PlayerPrefs.GetInt("CampaignTabScreen.ShowSkirmishMaps", 0) == 0 && this.isCompleted == false) {

					this.isOpened = false;

				}

				if (this.IsCompleted(this.campaignInfo) == true) {

					enabledState = false;

				}
				
			}

			// Every linker is hidden first, so repeated UpdatePoint calls leave only the set for
			// the new state visible.
			if (this.notCompleted != null) this.notCompleted.Hide(true);
			if (this.completed != null) this.completed.Hide(true);
			if (this.current != null) this.current.Hide(true);
			if (this.missionMode != null) this.missionMode.Hide(true);
			if (this.missionNumber != null) this.missionNumber.Hide(true);
			if (this.missionComplexity != null) this.missionComplexity.Hide(true);

			if (this.isCompleted == true) {

				if (this.completed != null) {

					this.completed.Load();
					this.completed.Show();

				}

				if (this.missionMode != null) {

					this.missionMode.Load();
					this.missionMode.Show();

				}

				if (this.missionNumber != null) {

					this.missionNumber.Load();
					this.missionNumber.Show();

				}

				if (this.missionComplexity != null) {

					this.missionComplexity.Load();
					this.missionComplexity.Show();

				}

			} else if (this.isOpened == true) {

				if (this.current != null) {

					this.current.Load();
					this.current.Show();

				}

				if (this.missionMode != null) {

					this.missionMode.Load();
					this.missionMode.Show();

				}
				

			} else {

				if (this.notCompleted != null) {

					this.notCompleted.Load();
					this.notCompleted.Show();

				}

			}

			// A locked point is always disabled. Otherwise enabledState decides, which is false
			// only for a skirmish point whose tiers are all completed.
			this.button.SetEnabledState((!this.isOpened && !this.isCompleted) ? false : enabledState);
			this.button.SetCallback(this.OnClick);
			this.button.NavigationAddCallbackEnter(OnNavigationEnter);
			
		}

		public override void OnDeinit(System.Action callback) {
			
			base.OnDeinit(callback);
			
			// Dropping the callbacks makes OnClick and OnNavigationEnter do nothing after deinit,
			// because both check for null.
			this.onCenterMap = null;
			this.onClick = null;
			
		}

		public override void OnShowBegin() {
			
			base.OnShowBegin();

			this.Load();
			
		}

		public override void OnHideEnd() {
			
			base.OnHideEnd();

			this.Unload();
			
		}

		public virtual bool IsCompleted(CampaignMapInfo campaignMapInfo) {
			
			return CampaignManager.IsCompleted(campaignMapInfo, map);
			
		}

		private void OnNavigationEnter() {
			
			if (this.onCenterMap != null) this.onCenterMap.Invoke(this);
			
		}

		private void Load() {
			
			if (this.isCompleted == true) {

				// Loading follows the state flags from the last UpdatePoint call, so Load must not
				// run before Init.
				if (this.completed != null) this.completed.GetAsync<WindowComponent>(null);
				if (this.missionMode != null) this.missionMode.GetAsync<WindowComponent>(null);
				if (this.missionNumber != null) this.missionNumber.GetAsync<WindowComponent>(null);
				if (this.missionComplexity != null) {
					
					// The complexity is read when the load starts and passed to the component only
					// once its asset arrives.
					var complexity = CampaignManager.GetMaxCompletedComplexity(this.campaignInfo, this.map);
					this.missionComplexity.GetAsync<PointComplexityComponent>(asset => {
						
						asset.Init(complexity);
						
					});
						
				}

			} else if (this.isOpened == true) {

				if (this.current != null) this.current.GetAsync<WindowComponent>(null);
				if (this.missionMode != null) this.missionMode.GetAsync<WindowComponent>(null);
				if (this.missionNumber != null) this.missionNumber.GetAsync<WindowComponent>(null);

			} else {

				if (this.notCompleted != null) this.notCompleted.GetAsync<WindowComponent>(null);

			}
			
		}

		private void Unload() {
			
			if (this.notCompleted != null) this.notCompleted.Unload();
			if (this.completed != null) this.completed.Unload();
			if (this.current != null) this.current.Unload();
			if (this.missionMode != null) this.missionMode.Unload();
			if (this.missionNumber != null) this.missionNumber.Unload();
			if (this.missionComplexity != null) this.missionComplexity.Unload();

		}
		
		public MapBaseInfo GetNextMap() {
			
			// An explicit nextMap takes priority, then the map of the first next point, then null.
			// The next array itself must not be null.
			return (this.nextMap != null ? this.nextMap : (this.next.Length > 0 ? this.next[0].map : null));
			
		}

		public bool IsCurrent() {
			
			// The point is current when it is opened but not yet completed, and its map is not a
			// tutorial. The map must be assigned.
			return (this.isCompleted == false && this.isOpened == true && this.map.preferences.tutorial == false);
			
		}

		public void LateInit() {
			
			if (this.fogOfWar != null) {

				// Fog covers only locked points, neither opened nor completed.
				if (!this.isOpened && !this.isCompleted) {
					this.fogOfWar.SetActive(true);
				} else {
					this.fogOfWar.SetActive(false);
				}

			}

		}

		public void Reset() {
			
		}

		public void ShowAnimation(bool immediately, float customDelay = 0f) {

			// The delay falls back to splinePointsShowTime unless customDelay is positive. For
			// example, 0 gives the default 0.5 s.
			var delayToShow = (customDelay > 0f ? customDelay : this.splinePointsShowTime);
			// Locked points stay hidden unless the TutorialMissionAnimation preference is 1.
			if (this.isCompleted == true || this.isOpened == true || PlayerPrefs.GetInt("Campaign.TutorialMissionAnimation", 0) == 1) {

				this.Show(AppearanceParameters.Default().ReplaceImmediately(immediately).ReplaceResetAnimation(true).ReplaceDelay(delayToShow));

			} else {

				this.Hide(true);

			}

		}
		
		private void OnClick() {

			// Clicks on a locked point are ignored even if the button reacts to them.
			if (this.isOpened == true || this.isCompleted == true) {
								
				if (this.onClick != null) this.onClick.Invoke(this);

			}
			
		}

	}

}
