/*
 * Fills a chest entry with its title and icon at iconSize, and shows the full or the not-full
 * marker.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.EndMatch.Components {
	public class ChestComponent : WindowComponent
	{
        public WindowComponent placeIsFull;
        public WindowComponent placeNotFull;

		public TextComponent caption;

		public ImageComponent icon;
		public IconSize iconSize = IconSize.Normal;

		public void SetInfo(ChestInfo chestInfo, bool isFull) {
            // placeIsFull and placeNotFull are always shown in opposite states.
            placeIsFull.ShowHide(isFull == true);
            placeNotFull.ShowHide(!isFull);

                caption.SetText(chestInfo.title);
                icon.SetImage(chestInfo.GetIcon(iconSize));
		}
	}
}
