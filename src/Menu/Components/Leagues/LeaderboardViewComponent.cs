/*
 * Builds the leaderboard list as an array of Items: the top scores, a separator row, then the rows
 * around the local player. SetData assembles the array and remembers the click handler. UpdateData
 * then fills cells asynchronously, giving each cell its Item, and finally scrolls to the
 * highlighted row. GetRowHeight reads the same array, so it has to match what SetData built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Extensions;
using MW2.Database;
using MW2.Managers;
using MW2.ServerApi;
using UserScore = MW2.ServerApi.BoardTO.UserScore;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI;

namespace MW2.Menu.Components.Leagues {
	public class LeaderboardViewComponent : ListComponent {
		[Serializable]
		public class Item {
			/// <summary>
			/// True for rows built by the parameterless constructor, which have no userScore and
			/// position 0.
			/// </summary>
			public bool separator;

			public UserScore userScore;
			public int position;

			public Item() {
				this.separator = true;
			}

			public Item(UserScore userScore) {
				this.position = userScore.position;
				this.userScore = userScore;
				this.separator = false;
			}

		}

		public float separatorHeight = 4f;
		public float itemHeight = 100f;

		public Item[] items;
		public LinkerComponent myScoreLink;

		bool showPopupOnHover;
		Action<Item> onClick;

		public LeaderboardCellComponent GetFirst() {
			return this.GetItem<LeaderboardCellComponent>(0);
		}

		public override float GetRowHeight(int row) {
			if (this.items[row].separator) {
				return this.separatorHeight;
			}
			return this.itemHeight;
		}

		public void SetError() {
			this.Hide();
		}

		public void SetData(List<UserScore> data,
			List<UserScore> myData,
			long highlightUserId,
			bool showPopupOnHover,
			Action<LeaderboardViewComponent.Item> onClick,
			Action onLoaded) {

			this.onClick = onClick;
			this.showPopupOnHover = showPopupOnHover;

			// A null top list changes nothing further, and onLoaded is not called.
			if (data == null) {
				return;
			}

			bool isLocalInTop = data.FirstOrDefault(x => x.userId == highlightUserId) != null;
			// If the highlighted user already appears in the top list, the caller's myData list is
			// emptied so that user is not listed twice.
			if (isLocalInTop) {
				myData.Clear();
			}

			int highlightedIdx = -1;
			int separatorOffset = 1;

			// делаем бордер между списками
			items = new Item[data.Count + separatorOffset + myData.Count];
			int i;
			for (i = 0; i < data.Count; i++) {
				items[i] = new Item(data[i]);
				if (data[i].userId == highlightUserId) {
					highlightedIdx = i;
				}
			}

			if (data.Count > 0) {
				// separator  
				items[data.Count] = new Item();
			}
			else {
				// With no top rows the separator is dropped and myData fills the array from index
				// 0.
				items = new Item[myData.Count];
				separatorOffset = 0;
			}

			// my score
			i = data.Count + separatorOffset;
			int j = 0;
			while (i < data.Count + myData.Count + separatorOffset) {
				items[i] = new Item(myData[j]);
				if (myData[j].userId == highlightUserId) {
					highlightedIdx = i;
				}
				i++;
				j++;
			}

			this.UpdateData(onLoaded, highlightedIdx);
		}


		public void UpdateData(Action onLoaded, int highlightedIdx) {

			this.BeginLoad();

			this.SetItemsAsync<LeaderboardCellComponent>(this.items.Length,
				() => {
					onLoaded();
					if (scrollRect != null) {
						// An index of 0 or -1 resets the view to the top instead of scrolling.
						if (highlightedIdx > 0) {
							scrollRect.MoveTo(-this.GetItem(highlightedIdx).GetRectTransform().anchoredPosition);
						}
						else {
							scrollRect.verticalNormalizedPosition = 1f;
						}
					}
					this.EndLoad();
				},
				(element, index) => {
					element.SetTransformAs(this.source);
					element.SetInfo(this.items[index], this.OnClick);
					element.SetHoverState(this.showPopupOnHover);
					element.Show();
				});
		}

		void OnClick(Item item) {
			if (this.onClick != null) {
				this.onClick(item);
			}
		}
	}
}
