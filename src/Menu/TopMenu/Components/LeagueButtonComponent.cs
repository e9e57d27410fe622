/*
 * Top-menu button showing the local player's league icon and place. It shows a loader when display
 * starts, requests league info for the local profile once display ends, and fills the icon and
 * place from the returned score. A LeagueChanged subscription, added in OnInit and removed in
 * OnDeinit, refreshes the icon.
 */
using System;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UserScore = MW2.ServerApi.BoardTO.UserScore;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Menu.TopMenu.Components {
	public class LeagueButtonComponent : ButtonComponent {
		public LocalizationKey keyPosition;
		public TextComponent placeValue;
		public LinkerComponent loader;
		public WindowComponent content;

		public override void OnInit() {
			base.OnInit();
			var profile = SocialUtils.GetActive().GetLocalProfile();
			profile.AddCallback(CallbackEventType.LeagueChanged, this.OnLeagueChanged);
		}

		public override void OnDeinit(Action callback) {
			base.OnDeinit(callback);
			SocialUtils.GetActive().GetLocalProfile()
				.RemoveCallback(CallbackEventType.LeagueChanged, this.OnLeagueChanged);
		}

		public override void OnShowBegin() {
			base.OnShowBegin();
			this.loader.Show();
			this.content.Hide();
		}

		public override void OnShowEnd() {
			base.OnShowEnd();

			var profile = SocialUtils.GetActive().GetLocalProfile();
			LeaguesManager.GetInfo(
				profile.serverUserId,
				profile.leagueIndex,
				(UserScore score, int maxPlace, int maxPoints) => {
					// maxPlace and maxPoints are ignored. The loader is hidden after SetInfo
					// whether or not a score came back.
					this.SetInfo(score);
					this.loader.Hide();
				});
		}

		void OnLeagueChanged(IProfile profile) {
			UpdateIcon(profile.leagueIndex);
		}

		void UpdateIcon(int leagueIndex) {
			LeagueInfo league = LeaguesManager.GetLeagueByIndex(leagueIndex);
			this.SetImage(league.GetIcon(IconSize.Normal));
		}

		public void SetInfo(UserScore score) {
			// A null score keeps the content hidden and registers no click callback, so the popup
			// cannot be opened from here.
			if (score != null) {
				this.SetCallback(this.OnButton);
				UpdateIcon(score.leagueIndex);
				this.placeValue.SetText(this.keyPosition, score.position);
				this.content.Show();
			}
			else {
				this.content.Hide();
			}
		}

		void OnButton() {
			WindowSystem.Show<UI.Menu.MultiplayerLeaguesPopup.MultiplayerLeaguesPopupScreen>();
		}
	}
}
