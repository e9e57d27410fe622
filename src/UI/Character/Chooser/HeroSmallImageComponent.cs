/*
 * Shows one hero as a button with its icon and title. It adds a free badge for heroes not yet
 * bought that can be played for free, and greys out heroes the user doesn't own. Init stores the
 * catalogue entry and the user's profile entry, and UpdateInfo redraws the button from them.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI.Windows.Components;
using ProfileHero = MW2.Managers.SocialPlatforms.ProfileHero;

namespace MW2.UI.Character.Chooser
{
	public class HeroSmallImageComponent : ButtonComponent
	{
		[Header("Hero")]
		public GameObject freeBadge;
		
		private HeroesManager.HeroItem heroItem;
		private ProfileHero userHeroItem;

		public void Init(HeroesManager.HeroItem heroItem, ProfileHero userHeroItem)
		{
			this.heroItem = heroItem;
			this.userHeroItem = userHeroItem;
			
			this.UpdateInfo();
		}

		public void UpdateInfo()
		{
			bool canPlayForFree = true;
			
			if (this.heroItem != null && this.heroItem.info != null)
			{
				this.SetImage(this.heroItem.info.GetIcon(IconSize.Normal));
				this.SetText(this.heroItem.info.title);
			}
			else
			{
				// Without hero info the text is cleared, but the image already set is kept.
				this.SetText(string.Empty);
			}

			// The badge shows only when hero info exists, the hero is not bought and the hero can
			// be played for free.
			this.freeBadge.SetActive(this.heroItem != null && this.heroItem.info != null && this.userHeroItem.bought == false && this.heroItem.canPlayForFree == canPlayForFree );

			var isBought = this.userHeroItem != null && this.userHeroItem.bought;
			var grayscale = DatabaseManager.GetGrayscale();
			// A null material is set for bought heroes. Every other case, including a missing
			// profile entry, gets the grayscale material.
			this.SetMaterial(isBought ? null : grayscale, false);
		}

		public ProfileHero GetUserHeroItem()
		{
			return this.userHeroItem;
		}
		
		public HeroesManager.HeroItem GetHeroItem()
		{
			return this.heroItem;
		}
	}
}
