/*
 * Fills main-menu widgets from profile data: free, slot and wins chests, hero level and picture,
 * and league standing with starter-victory stars. Each component's SetInfo toggles child
 * components and sets images looked up through ChestsManager or LeaguesManager. The free and slot
 * chests cache the last count or seconds to skip repeated work. The slot and wins chests store an
 * animation flag that is applied at once only while visible, otherwise in OnShowBegin.
 */
using System;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using MW2.UI.Input;

namespace MW2.UI.Mobile.MainMenu.Components.MpRating
{
	public class FreeChestComponent : ButtonComponent
	{

		public WindowComponent hintTime;
		public WindowComponent readyContainer;
		public ImageComponent chest1, chest2, chest1Back, chest2Back;
		public TextComponent time;
		public IconSize iconSize = IconSize.Normal;
		/// <summary>
		/// Starting at -1 lets the first call with a count of zero or more pass the change check
		/// below and load the icons.
		/// </summary>
		int prevCount = -1;

		public void SetInfo(IProfileChests chests, ProfileChests.FreeChest chestItem)
		{
			if (chestItem == null)
				return;
			// Shows a hyphen once count reaches countMax, otherwise the remaining seconds
			// truncated to int.
			if (time != null)
				if (chestItem.count >= chestItem.countMax)
					time.SetHyphenSymbol();
				else
					time.SetValue((int)chestItem.sec);

			chest1.ShowHide(chestItem.count >= 1);
			chest2.ShowHide(chestItem.count >= 2);
			// Each back image is shown where its front chest is hidden, e.g. count 1 shows chest1
			// and chest2Back.
			chest1Back.ShowHide(!chest1.IsVisible());
			chest2Back.ShowHide(!chest2.IsVisible());

			// Visibility and time refresh on every call, but readyContainer and the icons refresh
			// only when count differs from the last call.
			if (chestItem.count == prevCount)
				return;
			prevCount = chestItem.count;

			if (readyContainer != null)
				readyContainer.ShowHide(chestItem.ready);
			var chestAsset = ChestsManager.GetItem(chestItem.id);
			var chestIcon = chestAsset.GetIcon(this.iconSize);
			chest1.SetImage(chestIcon);
			chest2.SetImage(chestIcon);
			chest1Back.SetImage(chestIcon);
			chest2Back.SetImage(chestIcon);
		}
		public void ShowTimeHint()
		{
			// Skipping when already visible keeps repeated taps from restarting the hint; the
			// delayed Hide dismisses it after two seconds.
			if (hintTime != null && !hintTime.IsVisible())
			{
				hintTime.Show();
				hintTime.Hide(AppearanceParameters.Default().ReplaceDelay(2f));
			}
		}
	}

	public class SlotChestComponent : ButtonComponent
	{

		public WindowComponent hint;
		public ImageComponent icon, back;
		public WindowComponent emptyContainer;
		public WindowComponent lockedContainer;
		public WindowComponent openingContainer;
		public WindowComponent readyContainer, readyContainerFront;
		public TextComponent openingTime;
		public TextComponent timeToOpen;
		public TextComponent openNowCost;
		// Chest animation
		public Animator animator;
		public string triggerName;
		public string chestTypeName;
		public int animatorChestType = 0;
		bool animationState = false;
		public IconSize iconSize = IconSize.Normal;

		int prevSeconds = -1;

		public void SetInfo(IProfileChests chests, ProfileChests.SlotChest chestItem)
		{
			// A null item means an empty slot; resetting prevSeconds makes the next real chest
			// redraw even if its seconds match the old value.
			if (chestItem == null)
			{
				icon.Hide();
				back.Hide();
				emptyContainer.Show();
				openingContainer.Hide();
				lockedContainer.Hide();
				readyContainer.Hide();
				readyContainerFront.Hide();
				hint.Hide();
				prevSeconds = -1;
				return;
			}
			var leftTime = chestItem.GetSeconds();
			// The whole redraw runs only when the remaining seconds differ from the last call.
			if (leftTime == prevSeconds)
				return;
			prevSeconds = leftTime;

			var chestAsset = ChestsManager.GetItem(chestItem.clientId);
			var chestIcon = chestAsset.GetIcon(this.iconSize);

			icon.Show();
			emptyContainer.Hide();
			// Three states: started and not ready shows opening, neither started nor ready shows
			// locked, ready shows both ready containers.
			openingContainer.ShowHide(chestItem.started && !chestItem.ready);
			lockedContainer.ShowHide(!chestItem.started && !chestItem.ready);
			readyContainer.ShowHide(chestItem.ready == true);
			readyContainerFront.ShowHide(chestItem.ready == true);
			back.ShowHide(chestItem.started || chestItem.ready == true);
			openingTime.ShowHide(chestItem.started);
			openingTime.SetValue(leftTime);
			// The hint appears only on a locked chest while no other slot is opening.
			hint.ShowHide(!chests.IsAnySlotOpening() && !chestItem.started && !chestItem.ready);

			timeToOpen.SetValue(chestItem.secMax);
			// The open-now price is derived from the remaining seconds, so it falls as the timer
			// runs.
			openNowCost.SetValue(Math.SecondsToGems(leftTime));
			icon.SetImage(chestIcon);

			// The flag is applied now only if visible; otherwise OnShowBegin applies it when the
			// component is shown.
			animationState = chestItem.ready == true;
			if (IsVisible())
				UpdateStates();
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			UpdateStates();
		}

		public void UpdateStates()
		{
			if (animationState)
				ShowAnimation();
			else
				HideAnimation();
		}


		/// <summary>
		/// The chest type integer is set before the trigger so the triggered transition reads the
		/// right type.
		/// </summary>
		public void ShowAnimation()
		{
			// Set chest type
			animator.SetInteger(chestTypeName, animatorChestType);
			// Start animation
			animator.SetTrigger(triggerName);
		}

		/// <summary>
		/// ResetTrigger clears a trigger that has not fired yet, and Rebind returns the animator to
		/// its default pose.
		/// </summary>
		public void HideAnimation()
		{
			// Stop current animation
			animator.StopPlayback();
			animator.ResetTrigger(triggerName);
			animator.Rebind();
		}

	}

	public class WinsChestComponent : ButtonComponent
	{

		public WindowComponent hintTime;
		public WindowComponent hintCount;
		public WindowComponent readyContainer;
		public ImageComponent iconBack;
		public ImageComponent icon;
		public TextComponent count;
		public TextComponent time;
		// Chest animation
		public Animator animator;
		public string triggerName;
		public string chestTypeName;
		public int animatorChestType = 0;
		bool animationState = false;
		public IconSize iconSize = IconSize.Normal;

		public void SetInfo(IProfileChests chests, ProfileChests.WinsChest chestItem)
		{
			// Unlike the other chest components there is no null check, so chestItem must be
			// non-null.
			readyContainer.ShowHide(chestItem.ready);

			// With sec <= 0 the icon and count are shown and the countdown hidden; with sec > 0
			// only the countdown shows.
			var timeState = chestItem.sec <= 0;
			icon.ShowHide(timeState);
			// For example count 2 and countMax 3 give "2/3".
			count.SetText(String.Format("{0}/{1}", chestItem.count, chestItem.countMax));
			count.ShowHide(chestItem.sec <= 0);
			time.SetValue((long)chestItem.sec);
			time.ShowHide(chestItem.sec > 0);
			var chestAsset = ChestsManager.GetItem(chestItem.id);
			var chestIcon = chestAsset.GetIcon(this.iconSize);
			iconBack.SetImage(chestIcon);
			icon.SetImage(chestIcon);
			iconBack.showOnStart = false;

			// Animates only when the timer is done and the count is full, e.g. sec 0 and 3/3.
			animationState = timeState && (chestItem.count >= chestItem.countMax);
			if (IsVisible())
				UpdateStates();

		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			UpdateStates();
		}

		public void UpdateStates()
		{
			if (animationState)
				ShowAnimation();
			else
				HideAnimation();
		}


		/// <summary>
		/// Hides the static back icon so only the animated chest is seen; HideAnimation shows it
		/// again.
		/// </summary>
		public void ShowAnimation()
		{
			// Hide icon image
			iconBack.Hide();
			// Set chest type
			animator.SetInteger(chestTypeName, animatorChestType);
			// Start animation
			animator.SetTrigger(triggerName);
		}

		public void HideAnimation()
		{
			// Show icon image
			iconBack.Show();
			// Stop current animation
			animator.StopPlayback();
			animator.ResetTrigger(triggerName);
			animator.Rebind();
		}

		public void ShowTimeHint()
		{
			// Hides the count hint first so the two hints never show together; ShowCountHint
			// mirrors this.
			if (!hintTime.IsVisible())
			{
				hintCount.Hide();
				hintTime.Show();
				hintTime.Hide(AppearanceParameters.Default().ReplaceDelay(2f));
			}
		}

		public void ShowCountHint()
		{
			if (!hintCount.IsVisible())
			{
				hintTime.Hide();
				hintCount.Show();
				hintCount.Hide(AppearanceParameters.Default().ReplaceDelay(2f));
			}
		}
	}

	public class HeroInfoComponent : ButtonComponent
	{

		public LinkerComponent heroViewLinker;
		HeroViewComponent heroView;
		public LinkerComponent heroLevelLinker;
		HeroLevelComponent heroLevel;
		public void SetInfo(ProfileHero heroItem, bool upgradeAvailable)
		{
			SetInfo(heroItem.info, heroItem.level, upgradeAvailable);
		}
		/// <summary>
		/// heroViewLinker is required, while heroLevelLinker may be null; Get fills the cached
		/// field by ref.
		/// </summary>
		public void SetInfo(HeroInfo heroInfo, int heroLevel, bool upgradeAvailable)
		{
			if (heroInfo == null)
				return;
			heroViewLinker.Get(ref heroView);

			if (heroLevelLinker != null)
			{
				heroLevelLinker.Get(ref this.heroLevel);
				heroLevelLinker.Show();
				this.heroLevel.SetInfo(heroInfo, heroLevel, upgradeAvailable);
			}

			heroView.SetInfo(heroInfo, () =>
			{
			});
		}
	}
	public class HeroLevelComponent : WindowComponent
	{

		[Serializable]
		public class Item
		{
			public ImageComponent fill;
			public ImageComponent upgradeAvailable;

			/// <summary>
			/// Resets the fill color and hides the upgrade marker, so each SetInfo starts from a
			/// clean item.
			/// </summary>
			public void ShowHide(bool state)
			{
				fill.SetColor(Color.white);
				fill.ShowHide(state);
				upgradeAvailable.Hide();
			}
			public void ShowUpgradeAvailable()
			{
				fill.Hide();
				upgradeAvailable.Show();
			}
		}

		public Item[] items;
		public TextComponent caption;

		public void SetInfo(ProfileHero heroItem, bool upgradeAvailable)
		{
			SetInfo(heroItem.info, heroItem.level, upgradeAvailable);
		}
		public void SetInfo(HeroInfo heroInfo, int heroLevel, bool upgradeAvailable)
		{
			caption.SetText(heroInfo.title);
			for (int i = 0; i < items.Length; i++)
			{
				var level = i + 1;
				items[i].ShowHide(heroLevel >= level);
				// Marks the slot just above the current level, e.g. level 2 with an upgrade shows
				// items 0 and 1 filled and item 2 as upgradable.
				if (upgradeAvailable && heroLevel == level - 1)
				{
					items[i].ShowUpgradeAvailable();
				}
			}
		}
	}

	public class HeroViewComponent : WindowComponent
	{

		public WindowComponent changeHeroLabel;
		public bool loadMovie = true;
		public ImageComponent image;
		public ImageComponent heroMask;
		public void SetInfo(HeroInfo heroInfo, Action onLoaded = null)
		{
			if (heroInfo == null)
				return;

			if (changeHeroLabel != null)
			{
				// The change-hero label appears only when more than one hero is opened in the
				// active local profile.
				changeHeroLabel.ShowHide(((IProfile)SocialUtils.GetActive().GetLocalProfile()).GetHeroesOpenedCount() > 1);
			}

			// The movie path calls onLoaded after loading, then plays the movie, looping per the
			// image's loop setting; the still path passes onLoaded straight through.
			if (loadMovie)
			{
				image.SetImage(
					heroInfo.movieTextureResource,
					onComplete: () =>
					{
						if (onLoaded != null)
							onLoaded();
						image.Play(image.IsLoop());
					}
				);
			}
			else
			{
				image.SetImage(heroInfo.mainTextureResource, onComplete: onLoaded);
			}
			if (heroMask != null)
				heroMask.SetImage(heroInfo.maskTextureResource);

		}
	}

	public class LeagueInfoComponent : ButtonComponent
	{

		public TextComponent caption;
		public TextComponent placeValue;
		public TextComponent ratingValue;
		public ImageComponent leagueHighlight, leagueIcon;
		public NoobScoresComponent noobScores;
		public IconSize leagueIconSize = IconSize.Large;
		public HotKeyComponent hotKey;

		public virtual void SetInfo(IProfile profile)
		{
			var league = LeaguesManager.GetLeagueByIndex(profile.leagueIndex);
			if (caption != null)
			{
				caption.SetText(league.title);
			}
			if (placeValue != null)
			{
				// A place of 0 is shown as a hyphen instead of a number.
				if (profile.leaguePlace == 0)
					placeValue.SetHyphenSymbol();
				else
					placeValue.SetValue(profile.leaguePlace);
			}
			if (ratingValue != null)
			{
				ratingValue.SetValue(profile.leagueRating);
			}
			if (leagueHighlight != null)
			{
				leagueHighlight.SetImage(league.highlight);
			}
			if (leagueIcon != null)
			{
				leagueIcon.SetImage(league.GetIcon(leagueIconSize));
			}

			// Stars hide once victories reach the star count, e.g. with 3 stars, 2 victories still
			// show the stars.
			if (noobScores != null)
				if (profile.stat.victoryCount >= noobScores.stars.Length)
					noobScores.Hide();
				else
				{
					noobScores.Show();
					noobScores.SetInfo(profile);
				}

			// Only the press clicks the button; the release is ignored.
			if (hotKey != null)
				hotKey.SetCallback((dir, pressed) =>
				{
					if (pressed)
						Click();
				});

		}
	}

	public class NoobScoresComponent : ButtonComponent
	{

		public WindowComponent[] stars;
		public void SetInfo(IProfile profile)
		{
			for (int i = 0; i < stars.Length; i++)
			{
				// Star i lights when victoryCount is at least i + 1, e.g. 2 victories light stars
				// 0 and 1.
				stars[i].ShowHide(profile.stat.victoryCount >= i + 1);
			}
		}
	}

}
