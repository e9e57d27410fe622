/*
 * Shows one tab's caption, normal icon and highlighted icon from a TabsLibraryComponent.Item; both
 * image fields must be assigned.
 */
namespace MW2.UI.Consoles.Common.Library.Components
{
	using UnityEngine.UI.Windows.Components;
	
	public class TabsLibraryItemComponent : UnityEngine.UI.Windows.Components.ButtonComponent
	{
		public UnityEngine.UI.Windows.Components.ImageComponent icon;
		public UnityEngine.UI.Windows.Components.ImageComponent highlightedIcon;

		public void SetInfo(TabsLibraryComponent.Item data)
		{
			this.SetText(data.caption);
			this.icon.SetImage(data.icon);
			this.highlightedIcon.SetImage(data.highlightedIcon);
		}
	}
}
