/*
 * Offers presets that pair a player count with a mode. SetInfo enables only presets large enough
 * for the highest occupied slot, then selects the one matching the room's matching result. A click
 * by the host reports its preset through the callback and marks it selected by disabling its
 * button, re-enabling the previous one.
 */
using System;
using System.Linq;
using MW2.Database;
using MW2.Gameplay.Modules.Input;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer.CustomPopup.Components {
	
	public class PlayersChooserComponent : WindowComponent {

		[Serializable]
		public class Item {
			
			public int playersCount;
			public MW2.Database.Map.Mode mode;
			public UnityEngine.UI.Windows.Components.ButtonComponent button;

			public void Reset() {
				this.button.RemoveAllCallbacks();
			}

			public void SetCallback(System.Action callback) {
				this.button.SetCallback(callback);
			}

			public void SetActive() {
				this.button.SetEnabled();
				this.button.SetAlpha(1f);
			}

			public void SetInactive() {
				this.button.SetDisabled();
				this.button.SetAlpha(0.2f);
			}

		}
		
		public Item[] items;
		
		private Action<Item> callback;
		private int prevIndex = -1;

		public void SetInfo(CustomGameManager.Room room) {
			
			if (room.matchingResult == null) return;
			
			// For example, if the last occupied slot index is 3, presets under 4 players are
			// disabled, faded to alpha 0.2 and get no callback.
			var minPlayersCount = CustomGameManager.GetLastOccupiedSlotIndex() + 1;
			this.SetMinPlayers(minPlayersCount);
			
			var playersCount = room.matchingResult.players;
			var mode = room.matchingResult.mode;
			
			for (int i = 0; i < this.items.Length; ++i) {
				
				var item = this.items[i];
				// If no preset matches both the count and the mode, the previous selection stays.
				if (item.playersCount == playersCount && item.mode == mode) {
					
					this.Select(i);
					
					break;
				}
				
			}
			
		}

		public void SetCallback(Action<Item> callback) {
			this.callback = callback;
		}
		
		public void Select(int index) {
			
			if (this.prevIndex >= 0 && this.prevIndex < this.items.Length) {
				this.items[this.prevIndex].button.SetEnabled();
			}
			
			this.items[index].button.SetDisabled();
			this.prevIndex = index;
			
		}

		private void SetMinPlayers(int playersCount) {
			
			for (int i = 0; i < this.items.Length; ++i) {

				var index = i;
				
				var item = this.items[i];
				item.Reset();
				if (item.playersCount >= playersCount) {

					item.SetCallback(() => {
						this.OnClick(index);
					});
					item.SetActive();

				} else {
					
					item.SetInactive();

				}
				
			}
			
		}

		public void OnClick(int index) {
			
			// Host status is read from CustomGameManager.GetRoom here, not from a stored room, so
			// SetInfo need not run before a click.
			if (CustomGameManager.GetRoom().IsHost() == true) {
				
				this.callback?.Invoke(this.items[index]);
				
				this.Select(index);
				
			}
			
		}
		
	}
	
}
