/*
 * Top-menu panel bound to a profile, showing username, avatar, level with experience progress,
 * gold, and an optional stats block. SetInfo detaches from any previous profile, fills the static
 * fields, and chooses between button mode and a plain display. It then subscribes to the profile's
 * resource, avatar and experience callbacks and raises them once so current values appear straight
 * away. The subscriptions are dropped again on hide and on deinit.
 */
using System;
using System.Collections;
using MW2.Managers;
using MW2.Menu.ProfilePopup.Components.Statistic;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Menu.Components;
using MW2.UI.Menu.TopMenu;
using MW2.UI.Menu.TopMenu.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI;

namespace MW2.Menu.TopMenu.Components {
	public class ProfilePanelComponent : TabButtonComponent {

		[Header("Profile Panel Component")]
		public LinkerComponent usernameLinker;
		public LinkerComponent avatarLinker;
		/// <summary>
		/// Resolved from avatarLinker in SetInfo. It stays null when there is no linker, and avatar
		/// updates are then skipped.
		/// </summary>
		ProfileAvatarComponent avatar;

		public ProgressComponent experienceProgress;
		public TextComponent experienceValue;

		public TextComponent goldValue;
		public TextComponent goldMax;

		public float statisticShowDelay = 1f;
		public ProfilePanelStatsComponent profileStats;

		TextComponent username;

		long userId;
		IProfile userInfo;

		bool initAsButton;

		public void SetInfo(IProfile userInfo, bool initAsButton = true) {
			// Runs before userInfo is replaced, so handlers do not stay attached to the old
			// profile.
			UnregisterEvents();
			this.userInfo = userInfo;
			this.initAsButton = initAsButton;

			if (this.avatarLinker != null) {
				this.avatarLinker.Get(ref this.avatar);
			}

			usernameLinker.Get(ref username);
			username.SetText(userInfo.userName);
			
			this.experienceValue.Show(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());

			// In button mode a click opens the profile through the TopMenuScreen that owns this
			// panel.
			if (this.initAsButton) {
				this.SetCallback(this.OnClickButton);
			}

			// Plain mode hides gold and experience progress and resets the stats block to its
			// loader. Button mode hides the stats block through HideExcludeChilds and shows gold
			// and progress.
			if (!this.initAsButton) {
				if (this.profileStats != null) {
					profileStats.Reset();
				}
				this.goldValue.Hide(true);
				this.goldMax.Hide(true);
				this.experienceProgress.Hide(true);
			}
			else {
				if (this.profileStats != null) {
					profileStats.HideExcludeChilds();
				}
				this.goldValue.Show(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());
				this.experienceProgress.Show(UnityEngine.UI.Windows.AppearanceParameters.Default().ReplaceImmediately().ReplaceForced());
			}

			if(this.userInfo != null) {
				// Removing each handler before adding it keeps repeated SetInfo calls on the same
				// profile from registering it twice.
				this.userInfo.RemoveCallback(CallbackEventType.ResourcesChanged, this.OnResourcesChanged);
				this.userInfo.AddCallback(CallbackEventType.ResourcesChanged, this.OnResourcesChanged);

				this.userInfo.RemoveCallback(CallbackEventType.AvatarChanged, this.OnAvatarChanged);
				this.userInfo.AddCallback(CallbackEventType.AvatarChanged, this.OnAvatarChanged);

				// Border changes reuse OnAvatarChanged, since the avatar component takes both
				// indices together.
				this.userInfo.RemoveCallback(CallbackEventType.AvatarBorderChanged, this.OnAvatarChanged);
				this.userInfo.AddCallback(CallbackEventType.AvatarBorderChanged, this.OnAvatarChanged);
				
				this.userInfo.RemoveCallback(CallbackEventType.ExperienceChanged, this.OnExperienceChanged);
				this.userInfo.AddCallback(CallbackEventType.ExperienceChanged, this.OnExperienceChanged);
				
				//warning если в колбек были изменения то они будут вызваны два раза
				this.userInfo.RaiseCallback(CallbackEventType.AvatarChanged, false);
				this.userInfo.RaiseCallback(CallbackEventType.ExperienceChanged, false);
				this.userInfo.RaiseCallback(CallbackEventType.ResourcesChanged, false);
			}
		}

		public override void OnDeinit(Action callback) {
			base.OnDeinit(callback);
			UnregisterEvents();
		}

		public override void OnHideBegin() {
			base.OnHideBegin();
			UnregisterEvents();

			// если компонент погасили раньше чем началась анимация
			this.StopAllCoroutines();
		}

		void UnregisterEvents() {
			if (this.userInfo != null) {
				this.userInfo.RemoveCallback(CallbackEventType.AvatarChanged, this.OnAvatarChanged);
				this.userInfo.RemoveCallback(CallbackEventType.AvatarBorderChanged, this.OnAvatarChanged);
				this.userInfo.RemoveCallback(CallbackEventType.ExperienceChanged, this.OnExperienceChanged);
				this.userInfo.RemoveCallback(CallbackEventType.ResourcesChanged, this.OnResourcesChanged);
			}
		}

		void OnExperienceChanged(IProfile userInfo) {
			int xp = userInfo.experience;
			int levelXp;
			int levelMaxXp;
			// Splits total experience into the level plus the progress within that level.
			int level = Math.GetLevelFromExperience(xp, out levelXp, out levelMaxXp);

			// The float cast avoids integer division, so 150 of 600 gives 0.25 rather than 0.
			this.experienceProgress.SetValue(levelXp / (float)levelMaxXp);
			this.experienceValue.SetValue( level );
		}

		void OnAvatarChanged(IProfile userInfo) {
			if (this.avatar!=null) {
				this.avatar.SetInfo(
					userInfo.avatarIndex,
					userInfo.avatarBorderIndex);
			}
		}

		void OnResourcesChanged(IProfile userInfo) {
			// Only local profiles carry resources. For any other profile the gold display is left
			// unchanged.
			var localProfile = userInfo as ILocalProfile;
			if(localProfile == null) {
				return;
			}

			this.goldValue.SetValue(localProfile.resources.gold);
			// goldMax appears once gold reaches 2000.
			this.goldMax.ShowHide(localProfile.resources.gold >= 2000);
		}

		IEnumerator Show_YIELD(IProfile userInfo) {
			//профиль сменился
			this.userId = userInfo.serverUserId;

			if (this.profileStats != null) {
				this.profileStats.ShowExcludeChilds();
			}
			
			yield return new WaitForSeconds(this.statisticShowDelay);

			//если профиль сменился до того как прошла анимация статистики
			if(this.userId != userInfo.serverUserId) {
				yield break;
			}
			UsersManager.LoadUserInfo(userId,
				(uInfo) => {
					//если профиль сменился до того как загрузилась информация
					if (this.userId != uInfo.serverUserId) {
						return;
					}

					if (this.profileStats != null) {
						this.profileStats.SetInfo(uInfo);
					}
				});
		}

		public void OnClickButton() {
			this.GetWindow<TopMenuScreen>().OnProfileButton();
		}
	}
}
