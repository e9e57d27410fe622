/*
 * A hero button that draws coloured markers for the players who have picked it. It keeps the
 * pickers in a list matched by user id. After each change it shows the one layout whose player
 * count equals the list size and hides all the others.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.Components
{
	public class HeroesItemComponent : ButtonComponent
	{
		[Serializable]
		public class Layout
		{
			public int players;
			public WindowComponent container;
			public Image[] images;

			/// <summary>
			/// Image i takes the colour of element i, so a layout must not have more images than
			/// its player count.
			/// </summary>
			public void Show(List<HeroesListComponent.UserSelection> elements)
			{
				container.Show();

				for(int i = 0; i < images.Length; ++i)
				{
					images[i].color = elements[i].color;
				}
			}

			public void Hide()
			{
				this.container.Hide();
			}
		}

		public Layout[] layouts;

		private List<HeroesListComponent.UserSelection> elements = new List<HeroesListComponent.UserSelection>();

		public override void OnHideBegin()
		{
			base.OnHideBegin();

			this.elements.Clear();
		}

		public bool Contains(HeroesListComponent.UserSelection selection)
		{
			return this.elements.Any(x => x.userId == selection.userId);
		}

		public void HideSelector(HeroesListComponent.UserSelection selection)
		{
			this.elements.RemoveAll(x => x.userId == selection.userId);

			UpdateLayout();
		}

		/// <summary>
		/// Adds without checking for duplicates; HeroesListComponent.ShowSelector first removes the
		/// user from every item.
		/// </summary>
		public void ShowSelector(HeroesListComponent.UserSelection selection)
		{
			this.elements.Add(selection);

			UpdateLayout();
		}

		public void UpdateLayout()
		{
			var count = this.elements.Count;

			for(int i = 0; i < this.layouts.Length; ++i)
			{
				if(this.layouts[i].players == count)
				{
					this.layouts[i].Show(this.elements);
				}
				else
				{
					this.layouts[i].Hide();
				}
			}
		}
	}
}
