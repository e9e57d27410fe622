/*
 * Renders one leaderboard row from a LeaderboardViewComponent.Item, as either a thin separator or
 * a player entry with rank, avatar, name, score, wins and defeats. SetInfo switches between the
 * two layouts, sets the row height and navigation, and registers a click that passes the item back
 * to the owning list. The same item also feeds the user tip window. Text is tinted one color for
 * the local player and another for everyone else.
 */
using System;
using MW2.Extensions;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Types;

namespace MW2.Menu.Components.Leagues {
	public class LeaderboardCellComponent : ButtonWithTipComponent<UserTipWindowType> {
		[Header("Loaderboard Cell Component")]
		public WindowComponent containerContent;
		public LinkerComponent containerSeparator;
		public WindowComponent even;
		public Sprite[] placeIcons;
		public ImageComponent numberIcon;
		public TextComponent number;
		public LinkerComponent avatar;
		public TextComponent username;
		public TextComponent score;
		public TextComponent victories;
		public TextComponent defeats;
		public Color myColor;
		public Color otherColor;
		public LayoutElement layoutElement;

		public float separatorHeight = 4f;
		public float contentHeight = 100f;

		LeaderboardViewComponent.Item item;
		Action<LeaderboardViewComponent.Item> onClick;

		public override void OnParametersPass(UserTipWindowType window) {
			window.OnParametersPass(this.item);
		}

		public void SetInfo(LeaderboardViewComponent.Item item, Action<LeaderboardViewComponent.Item> onClick) {
			this.item = item;
			this.onClick = onClick;
			this.transform.localScale = Vector3.one;
			this.navigationType = NavigationType.Auto;
			// Separators are not navigable and keep the content hidden, so only the separator
			// height applies.
			if (item.separator) {
				layoutElement.preferredHeight = this.separatorHeight;
				this.containerContent.Hide();
				this.containerSeparator.Get<WindowComponent>();
				this.containerSeparator.Show();
				this.navigationType = NavigationType.None;
			}
			else {
				// A position of 0 leaves the cell as it was, with no layout, text or callback set.
				if (item.position == 0) {
					return;
				}

				if (this.even != null) {
					even.ShowHide(item.position % 2 == 0);
				}
				layoutElement.preferredHeight = this.contentHeight;
				this.containerContent.Show();
				this.containerSeparator.Hide();

				// Top places use sprites. With three icons, position 2 shows placeIcons[1], while
				// position 4 falls back to the numeric text.
				if (item.position <= this.placeIcons.Length) {
					this.number.Hide(true);
					this.numberIcon.Show(true);
					this.numberIcon.SetImage(this.placeIcons[item.position - 1]);
				}
				else {
					this.number.Show(true);
					this.numberIcon.Hide(true);
					this.number.SetValue(item.position);
				}
				if (avatar != null) {
					avatar.Get<MW2.UI.Menu.Components.ProfileAvatarComponent>()
					.SetInfo(item.userScore.avatarIndex, item.userScore.avatarBorderIndex);
				}

				this.username.SetText(item.userScore.name);
				SetEnabled();
				SetCallback(OnShowProfile);

				this.score.SetValue(item.userScore.score);
				this.victories.SetValue(item.userScore.wins);
				this.defeats.SetValue(item.userScore.defeats);
				// Compared against the active local profile's server id to pick myColor or
				// otherColor.
				bool isMyProfile = this.item.userScore.userId == SocialUtils
					.GetActive().GetLocalProfile().serverUserId;
				SetColors(isMyProfile ? this.myColor : this.otherColor);
			}
		}

		public override void SetColors(Color color) {
			base.SetColors(color);
			// Before SetInfo has run there is no item, so only the base colors change.
			if (this.item == null) {
				return;
			}

			number.SetTextColor(color);
			username.SetTextColor(color);

			score.SetTextColor(color);
			victories.SetTextColor(color);
			defeats.SetTextColor(color);
		}

		private void OnShowProfile() {
			if (onClick!=null) {
				onClick(item);
			}
		}
	}
}
