/*
 * Turns controller, keyboard and mouse input into events, key callbacks and prompt icons for up to
 * four local players. Initialize starts the joystick, keyboard and mouse modules. InitializeLate
 * then builds one PlayerInput per joystick order 0–3 and subscribes a delegate that re-raises
 * joystick action events as onJoystickInput. Key callbacks live in a shared list filtered by
 * player mask and InputKey, and PlayerInput.OnJoystickInput raises them through RaiseCallback.
 * Icon and localization lookups pick the first player matching a mask and choose the primary or
 * secondary platform from that player's last input source.
 */
using MW2.Database;
using MW2.Database.Input;
using MW2.Gameplay.Modules.Input;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.Events;
using ME;
using System;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers.Input
{
	public class Manager : BaseManager<Manager>
	{
		public class OnModeChangedEvent : ME.Events.SimpleEvent<int, MW2.Database.Input.Mode, MW2.Database.Input.InputSource> { }
		public class OnActionFiredEvent : ME.Events.SimpleEvent<int, MW2.Database.Input.Action, MW2.Database.Input.InputSource, Vector2> { }
		public class OnJoystickInputEvent : ME.Events.SimpleEvent<int, InputActionEventType, JoystickButton, Vector2> { }

		/// <summary>
		/// These static events are replaced with fresh instances by ClearInputCallbacks, so
		/// subscribers must subscribe again after that call rather than keep a reference to the old
		/// instance.
		/// </summary>
		public static OnModeChangedEvent onModeChanged = new OnModeChangedEvent();
		public static OnActionFiredEvent onActionFired = new OnActionFiredEvent();
		public static OnJoystickInputEvent onJoystickInput = new OnJoystickInputEvent();

		public PlayerInput player1;
		public PlayerInput player2;
		public PlayerInput player3;
		public PlayerInput player4;

		/// <summary>
		/// Lookup here is by exact key, not by mask overlap. The keys are the four single players,
		/// the combined all-players-plus-Main value and Main alone, and the last two both resolve
		/// to player1. Use GetFirstPlayer when any overlapping mask should match.
		/// </summary>
		public Dictionary<InputPlayerIndex, PlayerInput> players = new Dictionary<InputPlayerIndex, PlayerInput>();
		/// <summary>
		/// Order is player1 to player4, and that order sets which player GetFirstPlayer returns
		/// when a mask covers several.
		/// </summary>
		public List<PlayerInput> playersList = new List<PlayerInput>();

		public enum InputKey : byte
		{
			/// <summary>
			/// ConvertJoystickInputToInputKey returns None when no converter exists.
			/// </summary>
			None,

			LT,
			RT,
			LB,
			RB,
			X,
			Y,
			A,
			B,
			Start,
			Back,

			Left,
			Right,
			Up,
			Down,

			Stick,
			Move,
			MoveHorizontal,
			MoveVertical,

			RightStick,
			RightMove,
			RightMoveHorizontal,
			RightMoveVertical,
		}

		/// <summary>
		/// Only the four directional keys have vectors; every other key leaves the out direction at
		/// Vector2.zero in ConvertJoystickInputToInputKey.
		/// </summary>
		public static Dictionary<InputKey, Vector2> inputKeyVectors = new Dictionary<InputKey, Vector2>()
		{
			{ InputKey.Up, Vector2.up },
			{ InputKey.Down, Vector2.down },
			{ InputKey.Right, Vector2.right },
			{ InputKey.Left, Vector2.left },
		};

		public class CallbackItemBase
		{
			public InputPlayerIndex playerMask;
			public System.Action<InputKey, Vector2, bool> callback;

			public virtual bool IsValid(InputPlayerIndex playerIndex)
			{
				// Matches when the masks share any bit, e.g. a callback registered for
				// Player1|Player2 fires for events from Player2 alone.
				return (((byte)this.playerMask & (byte)playerIndex) != 0x0);
			}

			public virtual bool IsValid(InputPlayerIndex playerIndex, System.Action<InputKey, Vector2, bool> callback)
			{
				// Delegates compare by method and target, so removal needs an equal delegate, not
				// just the same key.
				return (this.IsValid(playerIndex) && this.callback == callback);
			}

			public virtual void Raise(InputPlayerIndex playerIndex, InputKey inputKey, Vector2 delta, bool pressed)
			{
				if (this.IsValid(playerIndex) && this.callback != null)
				{
					this.callback(inputKey, delta, pressed);
				}
			}
		}

		public class CallbackItem : CallbackItemBase
		{
			public InputKey inputKey;

			public virtual bool IsValid(InputPlayerIndex playerIndex, InputKey inputKey)
			{
				return (this.IsValid(playerIndex) && this.inputKey == inputKey);
			}

			public virtual bool IsValid(InputPlayerIndex playerIndex, InputKey inputKey, System.Action<InputKey, Vector2, bool> callback)
			{
				return (base.IsValid(playerIndex, callback) && this.inputKey == inputKey);
			}

			/// <summary>
			/// Checks the key here, then the base call checks the mask again and skips a null
			/// callback.
			/// </summary>
			public override void Raise(InputPlayerIndex playerIndex, InputKey inputKey, Vector2 delta, bool pressed)
			{
				if (this.IsValid(playerIndex, inputKey))
				{
					base.Raise(playerIndex, inputKey, delta, pressed);
				}
			}
		}

		/// <summary>
		/// InitPlayer empties this list as well, so ClearInputCallbacks also drops every registered
		/// key callback.
		/// </summary>
		private readonly List<CallbackItem> callbackItems = new List<CallbackItem>();

		private void InitPlayer()
		{
			// Clearing first lets InitPlayer run more than once; otherwise the Dictionary.Add
			// calls below would throw on keys already present.
			this.players.Clear();
			this.playersList.Clear();
			this.callbackItems.Clear();

			this.player1 = new PlayerInput(0);
			// Only player1 carries the Main flag, so masks that include Main resolve to player1 in
			// GetFirstPlayer.
			this.player1.Init(InputPlayerIndex.Player1 | InputPlayerIndex.Main, JoystickInputModule.GetInputPlatform(0));
			this.players.Add(InputPlayerIndex.Player1, this.player1);
			this.playersList.Add(this.player1);

			this.player2 = new PlayerInput(1);
			this.player2.Init(InputPlayerIndex.Player2, JoystickInputModule.GetInputPlatform(1));
			this.players.Add(InputPlayerIndex.Player2, this.player2);
			this.playersList.Add(this.player2);

			this.player3 = new PlayerInput(2);
			this.player3.Init(InputPlayerIndex.Player3, JoystickInputModule.GetInputPlatform(2));
			this.players.Add(InputPlayerIndex.Player3, this.player3);
			this.playersList.Add(this.player3);

			this.player4 = new PlayerInput(3);
			this.player4.Init(InputPlayerIndex.Player4, JoystickInputModule.GetInputPlatform(3));
			this.players.Add(InputPlayerIndex.Player4, this.player4);
			this.playersList.Add(this.player4);

			this.players.Add(InputPlayerIndex.Player1 | InputPlayerIndex.Player2 | InputPlayerIndex.Player3 | InputPlayerIndex.Player4 | InputPlayerIndex.Main, this.player1);
			this.players.Add(InputPlayerIndex.Main, this.player1);
		}

		/// <summary>
		/// Requires the singleton instance to exist, because it ends by rebuilding all four players
		/// through InitPlayer.
		/// </summary>
		public static void ClearInputCallbacks()
		{
			Manager.onModeChanged = new OnModeChangedEvent();
			Manager.onActionFired = new OnActionFiredEvent();
			Manager.onJoystickInput = new OnJoystickInputEvent();

			Manager.instance.InitPlayer();
		}

		public override System.Collections.IEnumerator Initialize(System.Action callback)
		{
			// The modules are set up here, before InitializeLate creates the players that query
			// them.
			JoystickInputModule.Initialize();
			JoystickInputModule.ListenKeyboard();
			MouseInputModule.Initialize();

            return base.Initialize(callback);
		}

		public override System.Collections.IEnumerator InitializeLate(System.Action callback)
		{
			// Players are built before the delegate is registered, so joystick events never arrive
			// while the player table is empty.
			this.InitPlayer();

            Action<InputActionEventData> eventDelegate = (data) => {
        
                // The action name is matched against the JoystickButton names, and the matching
                // index is cast back to the enum. This holds only while the enum values run 0, 1,
                // 2… in the same order as the names. Actions whose names match no button are
                // ignored.
                var buttonNames = Enum.GetNames(typeof(JoystickButton));
                for (int i = 0; i < buttonNames.Length; ++i)
                {
                    if (buttonNames[i] == data.actionName)
                    {
                        var value = (JoystickButton)i;
                        // Both vector components receive the same axis delta.
                        Manager.onJoystickInput.Invoke(data.player.id, data.eventType, value, new Vector2(data.GetAxisDelta(), data.GetAxisDelta()));
                        break;
                    }
                }
            };
			JoystickInputModule.AddInputEventDelegate(eventDelegate);
            
            return base.InitializeLate(callback);
		}

		public static PlayerInput GetFirstPlayer(InputPlayerIndex playerMask)
		{
            // Returns the first player in list order whose mask shares a bit with playerMask, or
            // null when none does. The icon and localization lookups below use the result without
            // a null check, so their mask must match some player.
            foreach (var item in Manager.instance.playersList)
            {
                if (((byte)item.playerMask & (byte)playerMask) != 0x0) return item;
            }
            return null;
		}

		public static bool IsHovered()
		{
            // True when the pointer is over any UI object known to the current EventSystem.
            return EventSystem.current.IsPointerOverGameObject();
		}

		public static IInteractableComponent GetHoveredInteractable()
		{
			// Only the window system's input module exposes the current raycast; with any other
			// module this returns null.
			var inputModule = EventSystem.current.currentInputModule as WindowSystemInputModule; 
            if (inputModule == null) return null;

            RaycastResult raycast = inputModule.GetCurrentRaycast(-1);
			GameObject gameObject = raycast.gameObject;

			if (gameObject != null)
			{
				// The component is resolved from the hit object with FindReferenceParent. The two
				// methods below follow the same steps for Selectable and IDraggable.
				return gameObject.FindReferenceParent<IInteractableComponent>();
			}

			return null;
		}

		public static UnityEngine.UI.Selectable GetHoveredSelectable()
		{
			var inputModule = EventSystem.current.currentInputModule as WindowSystemInputModule; 
			if (inputModule == null) return null;

			RaycastResult raycast = inputModule.GetCurrentRaycast(-1);
			GameObject gameObject = raycast.gameObject;

			if (gameObject != null)
			{
				return gameObject.FindReferenceParent<UnityEngine.UI.Selectable>();
			}

			return null;
		}

		public static IDraggable GetHoveredDraggable()
		{
            var inputModule = EventSystem.current.currentInputModule as WindowSystemInputModule; 
            if (inputModule == null) return null;

            RaycastResult raycast = inputModule.GetCurrentRaycast(-1);
			GameObject gameObject = raycast.gameObject;

			if (gameObject != null)
			{
				return gameObject.FindReferenceParent<IDraggable>();
			}

			return null;
		}

		public static InputPlayerIndex GetInputPlayerIndexById(int id)
		{
			// Maps a joystick order to its single-player flag; any id outside 0–3 gives None.
			switch (id)
			{
				case 0: return InputPlayerIndex.Player1;
				case 1: return InputPlayerIndex.Player2;
				case 2: return InputPlayerIndex.Player3;
				case 3: return InputPlayerIndex.Player4;
			}

			return InputPlayerIndex.None;
		}

		public void ReinitPlayerInput(InputPlayerIndex inputPlayerIndex, bool isKeyboardConnected, bool isJoystickConnected)
		{
			PlayerInput playerInput = null;
			// Only the platform is refreshed. Keys absent from the players table return quietly.
			if (!this.players.TryGetValue(inputPlayerIndex, out playerInput) || playerInput == null) return;

			playerInput.ReinitPlatform();
		}

		public static Sprite GetIcon(InputPlayerIndex playerIndex, MW2.Database.Input.Mode mode, MW2.Database.Input.Action action, JoystickButton joystickButton)
		{
            // Outside play mode no icons are resolved, so editor previews get null.
            if (Application.isPlaying == false) return null;

            var instance = Manager.instance;
            PlayerInput playerInput = null;
			if (instance == null || instance.players == null || instance.players.TryGetValue(playerIndex, out playerInput) == false || playerInput == null)
			{
				return null;
			}

			var lastInputSource = JoystickInputModule.GetLastInputSource(playerInput.playerIndex);
			// Joystick selects Primary and KeyboardAndMouse selects Secondary; any other source
			// keeps Primary.
			var prior = PlatformPriority.Primary;

			if (lastInputSource == MW2.Database.Input.InputSource.Joystick) prior = PlatformPriority.Primary;
			else if (lastInputSource == MW2.Database.Input.InputSource.KeyboardAndMouse) prior = PlatformPriority.Secondary;

			// playerInput.playerIndex is the joystick order, which the per-player lookups use as
			// the player id.
			return Manager.instance.players[playerIndex].GetIcon(playerInput.playerIndex, mode, action, joystickButton, prior);
		}

		/// <summary>
		/// No duplicate check is made; registering the same delegate twice makes it fire twice per
		/// matching raise.
		/// </summary>
		public static void AddCallback(InputPlayerIndex playerMask, InputKey inputKey, System.Action<InputKey, Vector2, bool> callback)
		{
			var item = new CallbackItem()
			{
				playerMask = playerMask,
				callback = callback,
				inputKey = inputKey,
			};
			Manager.instance.callbackItems.Add(item);
		}

		public static void RemoveCallback(InputPlayerIndex playerIndex, InputKey inputKey, System.Action<InputKey, Vector2, bool> callback)
		{
			// Uses the overlap rule, so a broad playerIndex such as several players at once
			// removes matching registrations for each of them.
			Manager.instance.callbackItems.RemoveAll(x => x.IsValid(playerIndex, inputKey, callback));
		}

		public static void RemoveCallbacks(InputPlayerIndex playerIndex, InputKey inputKey)
		{
			// Removes every callback for the key whose mask overlaps playerIndex, whatever its
			// delegate.
			Manager.instance.callbackItems.RemoveAll(x => x.IsValid(playerIndex, inputKey));
		}

		public static void RaiseCallback(InputPlayerIndex playerIndex, InputKey inputKey, Vector2 delta, bool pressed)
		{
			// A copy of the list is iterated, so callbacks may add or remove items during the raise.
			new List<CallbackItem>(Manager.instance.callbackItems).ForEach(x => {

				// Each item applies its own mask and key filter, so non-matching items do nothing.
				x.Raise(playerIndex, inputKey, delta, pressed);

			});
		}

		public static Sprite GetIcon(InputPlayerIndex playerMask, InputKey inputKey, bool convertToPlatform = false)
		{
			var firstPlayerInput = Manager.GetFirstPlayer(playerMask);
			var lastInputSource = JoystickInputModule.GetLastInputSource(firstPlayerInput.playerIndex);
			// Keyboard-and-mouse maps to value 1 and any other source to value 0. When the first
			// lookup fails, the retry uses Secondary, which repeats the same query if value 1
			// already was Secondary.
			var prior = (PlatformPriority)(lastInputSource == MW2.Database.Input.InputSource.KeyboardAndMouse ? 1 : 0);
			
			var icon = firstPlayerInput.GetIcon(firstPlayerInput.playerIndex, inputKey, prior, convertToPlatform);
			if (icon == null)
			{
				icon = firstPlayerInput.GetIcon(firstPlayerInput.playerIndex, inputKey, PlatformPriority.Secondary, convertToPlatform);
			}

			return icon;
		}

		public static Sprite GetIcon(InputPlayerIndex playerMask, string customKey)
		{
			var firstPlayerInput = Manager.GetFirstPlayer(playerMask);
			var lastInputSource = JoystickInputModule.GetLastInputSource(firstPlayerInput.playerIndex);
			// Same priority choice and Secondary fallback as the InputKey overload, keyed by a
			// custom string.
			var prior = (PlatformPriority)(lastInputSource == MW2.Database.Input.InputSource.KeyboardAndMouse ? 1 : 0);

			var icon = firstPlayerInput.GetIcon(firstPlayerInput.playerIndex, customKey, prior);
			if (icon == null)
			{
				icon = firstPlayerInput.GetIcon(firstPlayerInput.playerIndex, customKey, PlatformPriority.Secondary);
			}

			return icon;
		}

		public static LocalizationKey GetLocalizationKey(InputPlayerIndex playerMask, string customKey)
		{
			var firstPlayerInput = Manager.GetFirstPlayer(playerMask);
			var lastInputSource = JoystickInputModule.GetLastInputSource(firstPlayerInput.playerIndex);
			var prior = (PlatformPriority)(lastInputSource == MW2.Database.Input.InputSource.KeyboardAndMouse ? 1 : 0);

			var icon = firstPlayerInput.GetLocalizationKey(firstPlayerInput.playerIndex, customKey, prior);
			// A key for which IsNone is true counts as a miss and triggers the Secondary retry.
			if (icon.IsNone() == true)
			{
				icon = firstPlayerInput.GetLocalizationKey(firstPlayerInput.playerIndex, customKey, PlatformPriority.Secondary);
			}

			return icon;
		}

        public static Manager.InputKey ConvertJoystickInputToInputKey(JoystickButton joystickButton, JoystickMode mode, out Vector2 direction)
        {
            var converter = JoystickInputModule.instance.joystickButtonsConverter;
            // Without a converter, callers get None and a zero direction.
            if (converter == null)
            {
                direction = Vector2.zero;
                return InputKey.None;
            }

            var key = converter.GetInputKey(joystickButton, mode);

            // TryGetValue sets direction to Vector2.zero for keys that are not in inputKeyVectors,
            // e.g. A or Start.
            Manager.inputKeyVectors.TryGetValue(key, out direction);

            return key;
        }

        public static Manager.InputKey ConvertJoystickInputToPlatformInputKey(Manager.InputKey inputKey)
        {
            var converter = JoystickInputModule.instance.joystickButtonsConverter;
            if (converter != null)
            {
                // Swaps the key for its platform-specific counterpart; without a converter the key
                // passes through unchanged.
                return converter.ExchangeKey(inputKey);
            }

            return inputKey;
        }
	}
}
