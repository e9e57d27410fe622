/*
 * Fills a list of statistic rows from a profile. Each serialized Item pairs an index into the
 * profile's statistic with a localized caption and a value text, and SetInfo passes the same
 * statistic to every row in order.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Profile
{
	using MW2.Managers.SocialPlatforms;
	using System;
	using UnityEngine;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	using UnityEngine.UI.Windows.Plugins.Localization;
	public class ProfileStatisticComponent : ButtonComponent
	{
		[Serializable]
		public class Item
		{
			public int index;

			public LocalizationKey key;

			public TextComponent caption;

			public TextComponent value;

			public void SetValue(ProfileStatistic stat)
			{
				this.caption.SetText(this.key, new object[]
				{
					0
				});
				this.value.SetValue(stat.GetItemByIndex(this.index));
			}
		}

		public ProfileStatisticComponent.Item[] items;

		public void SetInfo(IProfile profile)
		{
			for (int i = 0; i < this.items.Length; i++)
			{
				this.items[i].SetValue(profile.stat);
			}
		}
	}
}
