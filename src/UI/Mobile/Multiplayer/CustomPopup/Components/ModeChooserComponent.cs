/*
 * Shows one button per win mode and keeps the current one selected. SetInfo stores the room and
 * enables buttons whose mode the room's map supports, making them clickable only for the host. It
 * falls back to Conquest when the map lacks the current win mode, then selects it. Selection is
 * shown by disabling the chosen button and re-enabling the previous one, with prevIndex tracking
 * it.
 */
using System;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.CustomPopup.Components {

	public class ModeChooserComponent : WindowComponent {

		[Serializable]
		public class Item {

			public ModType modType;
			public ButtonComponent button;
			public Color disabledActiveColor;
			public Color disabledInactiveColor;

			public void Reset() {
				this.button.RemoveAllCallbacks();
				this.button.SetEnabled();
			}
			
			public void SetCallback(Action callback) {
				this.button.SetCallback(callback);
			}

			public void SetActive() {
				this.button.SetStateColor(ColorState.Disabled, this.disabledActiveColor);
			}
			
			public void SetInactive() {
				this.button.SetStateColor(ColorState.Disabled, this.disabledInactiveColor);
			}

			/// <summary>
			/// modType is treated as bit flags; an item fits when it shares any bit with modTypes.
			/// </summary>
			public bool IsValid(ModType modTypes) {
				return (modTypes & this.modType) != 0;
			}
			
		}

		public Item[] modes;
		
		private Action<Item> callback;
		private int prevIndex = -1;
		private CustomGameManager.Room room;

		public void SetInfo(CustomGameManager.Room room) {

			this.room = room;
			var currentType = room.matchingParameters.GetWinMode();

			var mapId = room.matchingParameters.mapId;
			// With mapId 0 or less, button states are not reset and only the selection changes.
			if (mapId > 0) {

				var mapBaseInfo = MapsManager.instance.LoadMap(mapId, callback: null, onFailed: null, AIComplexity.Any, MW2.Gameplay.Battle.Mode.Default);
				for (int i = 0; i < this.modes.Length; ++i) {

					var index = i;
					var item = this.modes[i];
					item.Reset();
					if (item.IsValid(mapBaseInfo.preferences.gameMode) == true) {
						
						if (room.IsHost() == true) {

							item.SetCallback(() => {

								this.OnClick(index);

							});
							item.SetActive();

						} else {
							
							item.SetInactive();

						}
						
					} else {

						item.SetInactive();
						
					}

				}
				
				// For example, if the map supports no bit of the current win mode, the first item
				// matching Conquest is selected instead.
				if ((mapBaseInfo.preferences.gameMode & currentType) == 0) {
					currentType = ModType.Conquest;
				}

			}

			this.Select(currentType);

		}

		public void SetCallback(Action<Item> callback) {
			this.callback = callback;
		}

		/// <summary>
		/// Stepping clamps to the ends, so from prevIndex -1, MoveLeft lands on index 0. The click
		/// goes through the button, so only buttons given a callback in SetInfo respond.
		/// </summary>
		public void MoveLeft() {

			var index = this.prevIndex;
			--index;
			index = Mathf.Clamp(index, 0, this.modes.Length - 1);

			this.modes[index].button.OnClick();

		}

		public void ModeRight() {

			var index = this.prevIndex;
			++index;
			index = Mathf.Clamp(index, 0, this.modes.Length - 1);

			this.modes[index].button.OnClick();

		}

		public void Select(ModType winMode) {
			
			for (int i = 0; i < this.modes.Length; ++i) {

				if (this.modes[i].IsValid(winMode) == true) {

					this.Select(i);
					break;
					
				}

			}
			
		}
		
		public void Select(int index) {
			
			if (this.prevIndex >= 0 && this.prevIndex < this.modes.Length) {
				this.modes[this.prevIndex].button.SetEnabled();
			}
			
			this.modes[index].button.SetDisabled();
			this.prevIndex = index;
			
		}

		/// <summary>
		/// Clicks from non-hosts are ignored. SetInfo must have stored the room first.
		/// </summary>
		public void OnClick(int index) {

			if (this.room.IsHost() == true) {
				
				this.callback?.Invoke(this.modes[index]);

				this.Select(index);
				
			}
			
		}

	}

}
