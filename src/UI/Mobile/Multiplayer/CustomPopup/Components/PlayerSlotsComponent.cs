/*
 * Builds the slot list for a custom room. It loads the room's map, creates one
 * PlayerSlotItemComponent per player asynchronously, stacks the items in a column and wires
 * index-bound invite, cancel and drag callbacks. While a slot is dragged, the other slots under it
 * are highlighted; on drop, each slot holding the dragged slot's centre is reported through
 * onSwitchSlots. hotKeysVisible keeps the hotkey state, so it is applied again once the async load
 * ends.
 */
using MW2.Managers;
using MW2.Managers.Input;
using MW2.Managers.SocialPlatforms;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database.Map;
using MW2.Database;

namespace MW2.UI.Mobile.Multiplayer.CustomPopup.Components {
	public class PlayerSlotsComponent : ListComponent {
		private Action<int> onInvite;
		private Action<int> onCancel;
        private Action<int, int> onSwitchSlots;

        public float itemHeight = 110;
        public float itemMargin = 10;

        public LayoutElement layoutElement;

		public WindowComponent coopContainer;

		/// <summary>
		/// Remembered so that ApplyHotKeys can re-apply the last shown or hidden state to items
		/// created later.
		/// </summary>
		private bool hotKeysVisible;

		public void ApplyHotKeys() {
			if (hotKeysVisible) {
				ShowHotKeys();
			} else {
				HideHotKeys();
			}
		}

		public void HideHotKeys() {
			hotKeysVisible = false;
			this.ForEach<PlayerSlotItemComponent>((item, index) => {
				item.HideHotKeys();
			});
		}
		public void ShowHotKeys() {
			hotKeysVisible = true;
			this.ForEach<PlayerSlotItemComponent>((item, index) => {
				item.ShowHotKeys();
			});
		}

        public void SetInfo(CustomGameManager.Room room, bool editable, Manager.InputKey[] hotKeys = null) {
            int mapId = room.matchingParameters.mapId;

			// Nothing is built unless the room has a positive map id.
			if (mapId > 0) {
				coopContainer.ShowHide(room.matchingParameters.GetMode() == Mode.COOP);

				CustomGameManager.Room.Slot[] slots = room.GetSlots();

				MapBaseInfo mapInfo = MapsManager.instance.LoadMap(mapId, null, null, AIComplexity.Any);
				int playersCount = room.matchingResult.players;

				BeginLoad();
				this.SetItemsAsync<PlayerSlotItemComponent>(playersCount, () => {
					ApplyHotKeys();
					EndLoad();
				}, (item, index) => {
					CustomGameManager.Room.Slot slotItem = slots[index];

					RectTransform rectTransform = item.GetRectTransform();
					// Rows are placed top-down, with no layout group; with itemHeight 110 and
					// itemMargin 10, index 2 lands at y = -240.
					rectTransform.anchoredPosition = new Vector2(0, -(itemHeight + itemMargin) * index);

					item.SetShowHide(playersCount >= index + 1);
					if (editable) {
						item.SetCallbacks(() => {
							onInvite(index);
                            }, () => {
                                onCancel(index);
                            }, () => {
								OnDragItem(index);
							}, () => {
								OnDragEndItem(index);
							}
						);
                            // Drag limits are the list's own rectangle, measured in its parent's
                            // space, which is also the item's draggingContainer.
                            item.InitDragging(this.transform.parent, RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform.parent, GetRectTransform()));
                        }
					// A slot is editable only if the room is editable and the slot is not the
					// local player's, so the local player cannot tap or drag their own slot.
					item.SetInfo(mapInfo, slotItem, index, editable && (slotItem.userInfo == null || !(slotItem.userInfo.id == SocialUtils.GetActive().GetLocalProfile().serverUserId)));
					// When hotKeys is given, it needs an entry for every item index.
					if (hotKeys != null && hotKeys.Length > 0) {
						item.SetHotKey(hotKeys[index]);
					}
				});

				// Only the host sees hotkeys. This applies to items that already exist, and the
				// async completion applies it again to the new items.
				hotKeysVisible = room.IsHost();
				ApplyHotKeys();

				// For example, 4 players give 110 * 4 + 10 * 3 = 470, with margins only between
				// rows.
				layoutElement.minHeight = itemHeight * playersCount + itemMargin * (playersCount - 1);
				layoutElement.preferredHeight = layoutElement.minHeight;
			}
		}

		public void SetCallbacks(Action<int> onInvite = null, Action<int> onCancel = null, Action<int, int> onSwitchSlots = null) {
			this.onInvite = onInvite;
			this.onCancel = onCancel;
            this.onSwitchSlots = onSwitchSlots;
        }

        private void OnDragEndItem(int index)
        {
            PlayerSlotItemComponent source = GetItem<PlayerSlotItemComponent>(index);
            for (int i = 0, count = Count(); i < count; ++i)
            {
                PlayerSlotItemComponent item = GetItem<PlayerSlotItemComponent>(i);

                item.HideHovered();
                // A swap is reported as (dragged index, target index) for each other slot that
                // holds the dragged slot's centre, and every hover highlight is cleared.
                if (item != source && item.Contains(source) && onSwitchSlots != null)
                {
                    onSwitchSlots(index, i);
                }
            }
        }

        private void OnDragItem(int index)
        {
            PlayerSlotItemComponent source = GetItem<PlayerSlotItemComponent>(index);
            for (int i = 0, count = Count(); i < count; ++i)
            {
                PlayerSlotItemComponent item = GetItem<PlayerSlotItemComponent>(i);

                if (item == source)
                    continue;

                // Only the slots currently under the dragged slot's centre stay highlighted.
                if (item.Contains(source))
                {
                    item.ShowHovered();
                }
                else
                {
                    item.HideHovered();
                }
            }
        }

    }
}
