/*
 * Renders one hero tile: icon, locked or content view, level badge and card-ready markers. It
 * reports back whether the hero counts as opened so the caller can decide whether to make it
 * clickable.
 */
using UnityEngine;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components.Heroes
{
    public class HeroItemComponent : ButtonComponent
    {
        public IconSize iconSize = IconSize.Normal;
        public WindowComponent contentContainer;
        public WindowComponent lockedContainer;
        public ImageComponent[] cardsActive;
        public LinkerComponent heroLevelLinker;
        /// <summary>
        /// Resolved lazily from the linker; it stays null when no linker is set.
        /// </summary>
        HeroLevelComponent heroLevel;


        public virtual bool SetInfo(IProfile profile, HeroesManager.HeroItem heroItem, bool alwaysOpened = false, bool offerAvailable = false)
        {
            var profileHero = profile.GetHeroItem(heroItem.info);
            // A hero is opened when forced by the caller, free to play, or owned and playable; an
            // offer then forces it open as well.
            bool isOpened = alwaysOpened || heroItem.canPlayForFree || (profileHero != null && profileHero.CanPlay() == true);

            if (offerAvailable)
                isOpened = true;

            SetImage(heroItem.info.GetIcon(iconSize));

            if (contentContainer != null)
                contentContainer.ShowHide(isOpened == true);

            if (lockedContainer != null)
                lockedContainer.ShowHide(!isOpened);

            // A locked hero's button is disabled, not only visually covered.
            SetEnabledState(isOpened);

            if (heroLevelLinker != null)
            {
                // Fills the heroLevel field by reference from the linked object.
                heroLevelLinker.Get(ref heroLevel);
                heroLevelLinker.ShowHide(isOpened == true);
            }

            if (heroLevel != null)
            {
                // The level badge is only filled for opened heroes; an unowned but opened hero
                // shows level 0 with no upgrade indicator.
                if (isOpened == true)
                {
                    var hasCanUpgradeIndicator = profileHero != null && profileHero.IsUpgradeAvailable();
                    heroLevel.SetInfo(heroItem.info, profileHero == null ? 0 : profileHero.level, hasCanUpgradeIndicator);
                }
            }

            // Each marker's index is used as the card id; with no profile hero, every marker is
            // hidden.
            for (int i = 0; i < cardsActive.Length; i++)
            {
                if (profileHero == null)
                {
                    cardsActive[i].ShowHide(false);
                    continue;
                }

                int cardId = i;
                int currentCardsCount = profileHero.GetCardsCount(cardId);
                int cardsCost = CraftManager.GetCardsCost(profileHero.level);

                // A marker is shown once that card's count reaches the cost for the hero's current
                // level, e.g. cost 20 and 25 cards shows it, 19 hides it.
                cardsActive[i].ShowHide(currentCardsCount >= cardsCost);
            }

            return isOpened;
        }
    }
}
