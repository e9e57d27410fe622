/*
 * Chest database item exposing a view and three opened-state icons. Each property resolves its
 * ResourceAuto again on every read.
 */
namespace MW2.Database
{
	using UnityEngine;
	using UnityEngine.UI.Windows;

	public class ChestInfo : DatabaseServerItemInfo<ChestInfo>
	{
		public ResourceAuto viewResource;

		public ResourceAuto openedIconSmallResource;

		public ResourceAuto openedIconNormalResource;
		public ResourceAuto openedIconLargeResource;

		public ChestView view => this.viewResource.GetDirectRef<ChestView>();

		public Sprite openedIconSmall => this.openedIconSmallResource.GetDirectRef<Sprite>();

		public Sprite openedIconNormal => this.openedIconNormalResource.GetDirectRef<Sprite>();

		public Sprite openedIconLarge => this.openedIconLargeResource.GetDirectRef<Sprite>();

		/// <summary>
		/// Large, Normal and Small map to their matching icon. Any other IconSize value leaves
		/// iconSprite null, so the method returns null.
		/// </summary>
		public Sprite GetIconOpened(IconSize size)
		{
			Sprite iconSprite = null;
			switch (size)
			{
				case IconSize.Large:
					iconSprite = this.openedIconLarge;
					break;
				case IconSize.Normal:
					iconSprite = this.openedIconNormal;
					break;
				case IconSize.Small:
					iconSprite = this.openedIconSmall;
					break;
			}

			return iconSprite;
		}
	}
}
