/*
 * Shows a countdown and a list of hero entries taken from the local profile's hero90 data. SetInfo
 * fills the list and the timer once and keeps the profile. LateUpdate then refreshes the timer
 * from that stored profile on every frame while the component is visible.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Database;
using UnityEngine.UI.Windows.Components;
using MW2.ServerApi;
using UnityEngine.UI.Windows.Plugins.Localization;


namespace MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.Components
{
	public class BeatHeroesComponent : WindowComponent
	{
		public TextComponent timer;
		public ListComponent list;
		public TextValueFormat textValueFormat = TextValueFormat.TimeDHMSFromSeconds;
		private LocalProfile profile;

		/// <summary>
		/// Returns true only when the countdown is not positive and every item's value is zero. For
		/// example, 3600 seconds left gives false whatever the list holds. It also returns false
		/// when hero90 is null.
		/// </summary>
		public bool SetInfo(IProfile profile)
		{
			var result = true;

			var localProfile = profile as LocalProfile;
			this.profile = localProfile;

			if (localProfile.hero90 != null)
			{
				var listResult = this.UpdateList(localProfile.hero90.data.heroes);
				var timerResult = this.ApplySeconds(localProfile.GetSecondsHero90());
				return !timerResult && listResult == result;
			}

			return false;
		}

		public bool ApplySeconds(double seconds)
		{
			if(seconds > 0)
			{
				this.timer.SetText(TextComponent.FormatValue(seconds, this.textValueFormat));

				Show();
				return true;
			}

			Hide();
			return false;
		}

		public bool UpdateList(Hero90ResponseTO.Item[] items)
		{
			var result = true;

			this.list.BeginLoad();
			this.list.SetItems<BeatHeroesItemComponent>(items.Length, (item, index) =>
			{
				var itemResult = item.SetInfo(items[index]);
				if (itemResult == false)
				{
					result = false;
				}
			});
			this.list.EndLoad();

			return result;
		}

		/// <summary>
		/// Once the seconds reach zero, ApplySeconds hides the component, so this refresh is
		/// skipped on later frames once it is no longer visible.
		/// </summary>
		public void LateUpdate()
		{
			if (IsVisible() == true)
			{
				this.ApplySeconds(this.profile.GetSecondsHero90());
			}
		}
	}
}
