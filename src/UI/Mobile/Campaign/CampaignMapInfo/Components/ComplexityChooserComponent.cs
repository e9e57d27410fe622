/*
 * Builds a row of difficulty buttons from serialized items and tracks which one is selected. Init
 * stores the map's allowed difficulty flags and sets up each item, enabling only the buttons whose
 * flag is in that set. Select, SelectNext and SelectPrev choose an index, falling back to the
 * first allowed item. OnSelect re-enables the old button, disables the new one to mark it as
 * chosen, and reports the index to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using Map = MW2.Database.Map;

namespace MW2.UI.Mobile.Campaign.CampaignMapInfo.Components
{
	public class ComplexityChooserComponent : WindowComponent
	{
		[Serializable]
		public class Item
		{
			public Map.AIComplexitySupport complexity;
			public LinkerComponent linker;
			public Sprite icon;
			public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey keyCaption;

			private ComplexityChooserButtonComponent button;

			public void Init(int index, Action<int> onSelect, Map.AIComplexitySupport availableComplexity)
			{
				this.linker.Show();
				this.linker.Get(ref this.button);

				this.button.SetText(this.keyCaption);
				this.button.SetImage(this.icon);
				// Flags are tested bitwise, so an item is available when its flag overlaps the
				// map's allowed set.
				if ((availableComplexity & this.complexity) != 0)
				{
					this.button.SetCallback(() => onSelect(index));
					this.SetEnabled();
					this.button.SetUnlocked();
				}
				else
				{
					this.SetDisabled();
					this.button.SetLocked();
				}
			}
			
			public bool TrySelect(Map.AIComplexitySupport availableComplexity)
			{
				if ((availableComplexity & this.complexity) != 0)
				{
					return true;
				}
				return false;
			}

			public void SetEnabled()
			{
				if (this.button != null)
				{
					this.button.SetEnabled();
				}
			}

			public void SetDisabled()
			{
				if (this.button != null)
				{
					this.button.SetDisabled();
				}
			}

			public ButtonComponent GetButton()
			{
				return this.button;
			}
		}

		public Item[] items;

		private Action<int> onSelect;
		private int prevSelectedIndex = -1;

		private Map.AIComplexitySupport availableComplexity;

		public void SelectNext()
		{
			var index = this.prevSelectedIndex;
			++index;
			// Clamps rather than wraps. With 4 items and index 3 selected, SelectNext stays at 3.
			// With nothing selected (-1), SelectPrev gives Clamp(-2, 0, 3) = 0.
			index = Mathf.Clamp(index, 0, this.items.Length - 1);
			this.Select(index);
		}

		public void SelectPrev()
		{
			var index = this.prevSelectedIndex;
			--index;
			index = Mathf.Clamp(index, 0, this.items.Length - 1);
			this.Select(index);
		}

		public ButtonComponent GetButton(int index)
		{
			return this.items[index].GetButton();
		}

		public void Init(Action<int> onSelect, Map.AIComplexitySupport availableComplexity)
		{
			this.onSelect = onSelect;
			this.availableComplexity = availableComplexity;
			this.prevSelectedIndex = -1;
			// With no allowed difficulty, index 0 is still reported to the callback, and the
			// chooser hides without setting up any item.
			if (availableComplexity == Map.AIComplexitySupport.None)
			{
				this.OnSelect(0);
				this.Hide();
				return;
			}

			for (int i = 0; i < this.items.Length; ++i)
			{
				this.items[i].Init(i, this.OnSelect, this.availableComplexity);
			}

			this.Show();
		}

		public void Select(int index)
		{
			if (this.availableComplexity == Map.AIComplexitySupport.None)
			{
				return;
			}

			// If the requested item is not allowed, the first allowed item is used instead. If no
			// item is allowed, nothing is selected. An out-of-range index throws here.
			if (!this.items[index].TrySelect(this.availableComplexity))
			{
				index = -1;
				for (int i = 0; i < this.items.Length; ++i)
				{
					if (this.items[i].TrySelect(this.availableComplexity))
					{
						index = i;
						break;
					}
				}
			}

			if (index >= 0)
			{
				this.OnSelect(index);
			}
		}

		public void OnSelect(int index)
		{
			if (this.prevSelectedIndex >= 0)
			{
				this.items[this.prevSelectedIndex].SetEnabled();
			}
			this.prevSelectedIndex = index;
			this.items[index].SetDisabled();

			if (this.onSelect != null)
			{
				this.onSelect(index);
			}
		}
	}
}
