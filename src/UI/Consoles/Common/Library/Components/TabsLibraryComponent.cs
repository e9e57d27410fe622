/*
 * Builds a row of tab buttons from the serialized items array and swaps the content of the layout
 * container named by contentTag to the chosen tab. Hovering a tab selects it. Selecting re-enables
 * the previous button and disables the chosen one. It then hides the current content, unloads the
 * container, and loads and shows the new content. An iteration counter discards hide callbacks
 * that finish after a newer selection.
 */
namespace MW2.UI.Consoles.Common.Library.Components
{
	using System;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	
	public class TabsLibraryComponent : ListComponent
	{
		[Serializable]
		public class Item
		{
			public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey caption;
			public Sprite icon;
			public Sprite highlightedIcon;
			public WindowComponent content;
		}

		public Item[] items;
		public LayoutTag contentTag;

		public IWindowNavigation GetNavigationDefault()
		{
			return this.GetItem<IWindowNavigation>();
		}
		
		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			this.UpdateAll();
		}

		public void UpdateAll()
		{
			this.SetItems<TabsLibraryItemComponent>(this.items.Length, (item, index) => {

				var data = this.items[index];
				item.SetInfo(data);
				item.SetCallbackHover((state) => {
					
					if (state == true)
					{
						this.DoSelect(item, index);
					}
				});
			});
			
			// After the list is filled, the content for items[0] is selected on every show.
			this.DoSelect(this.GetItem<ButtonComponent>(), 0);
		}

		/// <summary>
		/// The button disabled by the last DoSelect; it is re-enabled when another tab is chosen.
		/// </summary>
		private ButtonComponent prevButton;
		/// <summary>
		/// Counts selections. Example: hovering tab 1 and then tab 2 quickly captures 1 and then 2,
		/// so the first hide callback sees 1 != 2 and returns, and only tab 2's content loads.
		/// </summary>
		private int iteration;

		public void DoSelect(ButtonComponent button, int index)
		{
			if (this.prevButton != null)
			{
				this.prevButton.SetEnabled();
			}
			button.SetDisabled();

			this.prevButton = button;

			++this.iteration;
			var iteration = this.iteration;

			var container = this.GetWindow<UnityEngine.UI.Windows.Types.LayoutWindowType>().GetLayoutContainer(this.contentTag);
			
			System.Action callback = () => { 
				// prevent if callback was invoked later
				if (iteration != this.iteration) return;

				container.Unload(() => {

					((WindowLayoutBase)container).Load(this.items[index].content, null, false);

					var component = container.GetCurrentComponent();
					component.Show(AppearanceParameters.Default().ReplaceResetAnimation(true).ReplaceForced(true));
				});
			};

			// With no current content the swap runs at once; otherwise it waits for the hide to
			// finish.
			var currentComponent = container.GetCurrentComponent();
			if (currentComponent == null)
			{
				callback.Invoke();
			}
			else
			{
				currentComponent.Hide(() => {
					
					callback.Invoke();

				}, force: false);
			}
		}
	}
}
