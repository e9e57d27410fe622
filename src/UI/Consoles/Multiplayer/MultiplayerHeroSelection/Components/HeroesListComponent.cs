/*
 * Hero picker list for one or more players. SetInfo stores the player selections, builds one
 * HeroesItemComponent per eligible hero and places each player's marker on the hero they hold.
 * Hover, click and stick movement all end in DoSelectHero, which updates the shared selection,
 * moves the marker, notifies the caller and saves the hero to the profile of the last input
 * player. callbackOnClick is a separate hook, fired by item clicks and by the A button.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

using MW2.Database;
using MW2.Gameplay.Modules.Input;
using MW2.Managers;
using MW2.Managers.Input;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Components;
using MW2.UI.Menu;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using MW2.UI.Mobile.Craft.Craft.Components;

namespace MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.Components
{
	public class HeroesListComponent : ListComponent
	{
		/// <summary>
		/// Holds a player's current hero and marker colour; instances are held by reference and
		/// changed in place by DoSelectHero.
		/// </summary>
		public class UserSelection
		{
			public long userId;
			public int heroClientId;
			public Color color;
		}

		private UserSelection[] selections;
		private Action<UserSelection> onClick;

		public Action callbackOnClick;
		
		public override void OnDeinit(System.Action callback)
		{
			base.OnDeinit(callback);

			this.callbackOnClick = null;
		}

		public void ResetCallback()
		{
			this.callbackOnClick = null;
		}

		public void SetCallback(System.Action callback)
		{
			// Adds to any handlers already set; call ResetCallback first to replace them.
			this.callbackOnClick += callback;
		}

		public void SetInfo(UserSelection selection, Action<UserSelection> onClick)
		{
			this.SetInfo(new UserSelection[] { selection }, onClick);
		}

		public override void OnHideBegin()
		{
			base.OnHideBegin();

			this.UnregisterEvents();
		}
		
		public void RegisterEvents()
		{
			// The handlers are removed before they are added, so repeated calls, one for each
			// SetInfo, do not add them twice.
			this.UnregisterEvents();
			
			Manager.AddCallback(InputPlayerIndex.Any, Manager.InputKey.Move, this.OnMove);
			Manager.AddCallback(InputPlayerIndex.Any, Manager.InputKey.A, this.OnBattle);
		}

		public void UnregisterEvents()
		{
			Manager.RemoveCallback(InputPlayerIndex.Any, Manager.InputKey.Move, this.OnMove);
			Manager.RemoveCallback(InputPlayerIndex.Any, Manager.InputKey.A, this.OnBattle);
		}

		public void OnBattle(Manager.InputKey inputKey, Vector2 delta, bool pressed)
		{
			if (pressed == true && this.GetWindow().GetActiveState() == ActiveState.Active && this.callbackOnClick != null)
				this.callbackOnClick();
		}

		public void OnMove(Manager.InputKey inputKey, Vector2 delta, bool pressed)
		{
			if (this.GetWindow().GetActiveState() != ActiveState.Active)
				return;

			if (pressed == true)
			{
				// Only left-stick movement moves a marker, and the acting player is taken from the
				// last joystick input.
				var lastInput = JoystickInputModule.instance.lastInputInfo;
				if (lastInput.joystickButton != JoystickButton.LeftStickVertical && lastInput.joystickButton != JoystickButton.LeftStickHorizontal)
					return;

				var userId = SocialUtils.GetActive().GetLocalProfile(lastInput.playerIndex).serverUserId;
				var userSelection = this.GetUserSelection(userId);
				if (userSelection == null)
					return;
				
				var component = this.GetItems<HeroesItemComponent>().FirstOrDefault(x => x.Contains(userSelection));
				var side = NavigationSide.None;
				// Horizontal movement wins over vertical: a delta of (0.5, 0.9) gives Right.
				if (delta.x > 0f)
				{
					side = NavigationSide.Right;
				}
				else if (delta.x < 0f)
				{
					side = NavigationSide.Left;
				}
				else if (delta.y > 0f)
				{
					side = NavigationSide.Up;
				}
				else if (delta.y < 0f)
				{
					side = NavigationSide.Down;
				}

				// Hovering the neighbour runs that item's hover callback, which selects its hero
				// for this player when the input came from a joystick.
				var navigation = component.GetNavigation(side);
				if (navigation != null)
					navigation.SetHoverEnter();
			}
		}

		public void SetInfo(UserSelection[] selections, Action<UserSelection> onClick, System.Func<HeroInfo, bool> predicate = null)
		{
			this.selections = selections;
			this.onClick = onClick;

			this.RegisterEvents();

			// Only heroes with a positive client id that pass the optional predicate are listed,
			// and the item index matches this array.
			var heroes = HeroesManager.GetItems(x => x.info.clientId > 0 && (predicate == null || predicate(x.info)) == true);

			for (int i = 0; i < selections.Length; ++i)
			{
				// A player whose hero is not listed gets a random one. No button is passed, so the
				// marker is drawn later by the SetItems loop.
				if (heroes.Any(x => x.info.clientId == selections[i].heroClientId) == false)
				{
					var heroInfo = heroes[UnityEngine.Random.Range(0, heroes.Length)].info;
					selections[i].heroClientId = heroInfo.clientId;
					this.DoSelectHero(selections[i], null, HeroesManager.GetItem(heroInfo.clientId));
				}
			}

			this.SetItems<HeroesItemComponent>(heroes.Length, (item, index) =>
			{
				item.SetImage(heroes[index].info.GetIcon(IconSize.Small));

				// Clears earlier callbacks so that no handler from a previous SetInfo stays on the
				// item.
				item.RemoveAllCallbacks();

				item.SetCallbackHover(null);
				// Only hover enter from a joystick selects a hero, and it acts for the player
				// behind the last joystick input.
				item.SetCallbackHover((bool state) => {
					if(state == false)
					{
						return;
					}
					var lastInput = JoystickInputModule.instance.lastInputInfo;
					var userId = SocialUtils.GetActive().GetLocalProfile(lastInput.playerIndex).serverUserId;
					var userSelection = this.GetUserSelection(userId);
					if(JoystickInputModule.GetLastInputSource(lastInput.playerIndex) != MW2.Database.Input.InputSource.Joystick)
					{
						return;
					}
					if(userSelection == null)
					{
						return;
					}
				
					this.DoSelectHero(userSelection, item, heroes[index]);
				
				});

				// A click selects the hero for the last input player if that player has a
				// selection. It then fires callbackOnClick in either case.
				item.SetCallback(() => {
					var lastInput = JoystickInputModule.instance.lastInputInfo;
					var userId = SocialUtils.GetActive().GetLocalProfile(lastInput.playerIndex).serverUserId;
					var userSelection = this.GetUserSelection(userId);

					if (userSelection != null)
						this.DoSelectHero(userSelection, item, heroes[index]);
					if (this.callbackOnClick != null)
						this.callbackOnClick();
				});

				// Draws markers for the players whose current hero is this item.
				for(int i = 0; i < this.selections.Length; ++i)
				{
					if (heroes[index].info.clientId == this.selections[i].heroClientId)
						this.ShowSelector(this.selections[i], item);
				}
				
			});
		}

		public UserSelection GetUserSelection(long userId)
		{
			for(int i = 0; i < this.selections.Length; ++i)
			{
				if(this.selections[i].userId == userId)
				{
					return this.selections[i];
				}
			}

			return null;
		}

		/// <summary>
		/// onClick must be set, because it is called on every path. The profile is written only
		/// when the last input player owns this selection, so one player cannot change another
		/// player's saved hero.
		/// </summary>
		public void DoSelectHero(UserSelection userSelection, HeroesItemComponent button, HeroesManager.HeroItem heroItem)
		{
			userSelection.heroClientId = heroItem.info.clientId;
			if(button != null)
			{
				this.ShowSelector(userSelection, button);
			}
			this.onClick(userSelection);
			var inputIndex = JoystickInputModule.lastPlayerInputIndex;
			if (SocialUtils.GetActive().GetLocalProfile(inputIndex).serverUserId == userSelection.userId)
				SocialUtils.GetActive().GetLocalProfileForEdit(inputIndex).SetHeroClientId(heroItem.info.clientId);
		}

		/// <summary>
		/// Removes the user's marker from every item before adding it to button, so each player
		/// shows on only one hero.
		/// </summary>
		public void ShowSelector(UserSelection userSelection, HeroesItemComponent button)
		{
			this.ForEach<HeroesItemComponent>((item, index) => {
				
				item.HideSelector(userSelection);

			});
		
			button.ShowSelector(userSelection);
		}
	}
}
