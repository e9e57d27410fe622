/*
 * Shows an on-screen list of controller button hints for a window and turns each button press into
 * a typed event that callers can handle. Each hint is a list item keyed by input key and is
 * created once, then reused. Presses are routed through a filter and a dictionary that maps each
 * event to its handlers. A selector overlay follows the focused navigation component every frame,
 * and Move presses shift focus to neighbouring components. The module shows itself when a joystick
 * is connected at player slot 0 and the window is active, and hides when that joystick is lost or
 * the window goes inactive.
 */
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Components.Events;
using UnityEngine.UI.Windows.Extensions;

namespace UnityEngine.UI.Windows.Modules {

    using MW2.Gameplay.Modules.Input;
    using MW2.Managers.Input;
    using System.Linq;
    using System;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using MW2.UI.Menu.Modules;

    public class ConsoleKeys : WindowModule, ILayoutController {

	    /// <summary>
	    /// Chooses which movement hint is visible: the combined Move hint for Both, or the
	    /// single-axis hint for Horizontal or Vertical.
	    /// </summary>
	    public enum Axis : byte {

		    Horizontal = 0,
		    Vertical = 1,
		    Both = 2

	    };

	    [System.Serializable]
	    public struct Item {

		    public InputPlayerIndex playerIndex;
		    public Manager.InputKey key;
		    public LocalizationKey caption;
		    public ConsoleItemKeyComponent customItem;
		    public DefaultEvent @event;

	    };

	    public enum DefaultEvent : byte {

		    None,
		    Options,
		    Start,
		    Move,
		    Action,
		    Back,
		    MoveHorizontal,
		    MoveVertical,
		    Profile

	    };

	    /// <summary>
	    /// When false, Reset does nothing and the hint setup is left to callers.
	    /// </summary>
	    public bool resetToDefaults;

	    public WindowComponent container;
	    public CanvasLinker canvasLinker;

	    public ListComponent list;

	    public Item selectorItem;
	    public Item selectorHorizontalItem;
	    public Item selectorVerticalItem;
	    public WindowComponent selector;
	    public CanvasLinker selectorCanvasLinker;
	    public Item actionItem;
	    public Item buyItem;
	    public Item backButtonItem;
	    public Item[] defaultButtons;
	    /// <summary>
	    /// Optional gate used by FilterEvent. When it returns false for an event and side, the
	    /// press is dropped.
	    /// </summary>
	    private Func<DefaultEvent, NavigationSide, bool> funcEventsFilter;

	    public WindowComponentNavigation navigationSelected;
    	/// <summary>
    	/// One combined handler per event. Subscribe seeds each new entry with an empty delegate,
    	/// so RaiseEvent never invokes null for a key that is present.
    	/// </summary>
    	private readonly System.Collections.Generic.Dictionary<DefaultEvent, System.Action<NavigationSide>> eventsKeys = new System.Collections.Generic.Dictionary<DefaultEvent, System.Action<NavigationSide>>();
	    private bool customAction = false;
	    private Axis axis;
	    /// <summary>
	    /// Lets callers stop automatic showing. The joystick handlers and OnWindowActive only show
	    /// or hide the hints while this is true.
	    /// </summary>
	    private bool manualShowState = true;
	    /// <summary>
	    /// Set the first time AddSelector runs so the Move, horizontal and vertical items and
	    /// handlers are added once. Clear resets it so the next AddSelector adds them again.
	    /// </summary>
	    private bool selectorAdded = false;

        public RuntimePlatform[] supportedPlatforms;

        /// <summary>
        /// The module is supported only on platforms listed in supportedPlatforms.
        /// </summary>
        public override bool IsSupported() {

            return supportedPlatforms.Contains(WindowSystem.GetCurrentRuntimePlatform());

        }

        public void RegisterNoInput(System.Action callback) {
            this.noInputCallback.AddListener(callback);
        }

        public void RegisterInput(System.Action callback)
        {
            this.inputCallback.AddListener(callback);
        }

        public void UnregisterNoInput(System.Action callback) {
            this.noInputCallback.RemoveListener(callback);
        }

        public void UnregisterInput(System.Action callback) {
            this.inputCallback.RemoveListener(callback);
        }

        /// <summary>
        /// When something is focused, this forces ShowSelector to run again on it, redoing hover,
        /// select and the axis hints. Listeners of inputCallback only fire when nothing is focused.
        /// </summary>
        public void RaiseInput() {
            
            if (this.navigationSelected != null) {

                this.ShowSelector(this.navigationSelected, true);

            } else {

                this.inputCallback.Invoke();

            }

        }

        public void RaiseNoInput() {

            this.noInputCallback.Invoke();

        }

        /// <summary>
        /// Only player slot 0 is checked. Both handlers also check window activity and
        /// manualShowState, so calling this on an inactive window changes nothing.
        /// </summary>
        public void ChangeInput() {

            if (JoystickInputModule.isJoystickConnected[0])
            {

                this.OnJoystickConnected(null);

            }
            else
            {

                this.OnJoystickDisconnected(null);

            }

        }

        public bool NeedToShow() {

            return JoystickInputModule.isJoystickConnected[0];

        }

        /// <summary>
        /// The static joystick events are subscribed here and removed in OnDeinit. Without that
        /// removal, a deinitialised module would keep receiving them.
        /// </summary>
        public override void OnInit() {
            base.OnInit();

            JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);
            JoystickInputModule.onJoystickDisconnected.AddListener(this.OnJoystickDisconnected);

            this.manualShowState = true;
            this.ChangeInput();

            // The list must be set up with the window before any Add call creates items through
            // list.AddItem.
            this.list.Setup(this.GetWindow());
        }

        public override void OnDeinit(Action callback) {
            base.OnDeinit(callback);

            JoystickInputModule.onJoystickConnected.RemoveListener(this.OnJoystickConnected);
            JoystickInputModule.onJoystickDisconnected.RemoveListener(this.OnJoystickDisconnected);

            // Drops every handler and every input listener so nothing registered during this
            // window's life outlives it.
            this.eventsKeys.Clear();

            this.inputCallback.RemoveAllListeners();
            this.noInputCallback.RemoveAllListeners();
        }

        public override void OnHideBegin() {
            base.OnHideBegin();

            // Clears the hints and also the focused component, so the next show starts with no
            // selection.
            this.Clear(withSelector: true);
        }

        /// <summary>
        /// RaiseInput runs first so listeners, or the forced selector refresh, happen before the
        /// container becomes visible. The custom selector object is shown again because
        /// Hide_INTERNAL hid it.
        /// </summary>
        private void Show_INTERNAL() {

            this.RaiseInput();

            this.container.ShowExcludeChilds(null, true);

            if (this.navigationSelected != null) {
                
                var selectorObject = this.navigationSelected.GetNavigationCustomSelectorObject();
                if (selectorObject != null) {

                    selectorObject.Show();

                }

            }

        }

        private void Hide_INTERNAL() {

            this.RaiseNoInput();

            this.container.HideExcludeChilds(null, false);

            if (this.navigationSelected != null) {

                var selectorObject = this.navigationSelected.GetNavigationCustomSelectorObject();
                if (selectorObject != null) {

                    selectorObject.Hide();

                }

            }

        }

        /// <summary>
        /// Shows only if the caller has not disabled automatic showing and a joystick is connected
        /// at slot 0.
        /// </summary>
        public override void OnWindowActive() {
            base.OnWindowActive();

            if (this.manualShowState == true && this.NeedToShow() == true) {

                this.Show_INTERNAL();

            }

        }

        public override void OnWindowInactive() {
            base.OnWindowInactive();

            this.Hide_INTERNAL();

        }

        /// <summary>
        /// Positions the selector before the list appears. OnShowEnd repeats this once layout has
        /// settled.
        /// </summary>
        public override void OnShowBegin() {
            base.OnShowBegin();

            this.UpdateSelector_INTERNAL();
            this.list.Show();
        }

        public override void OnShowEnd() {
            base.OnShowEnd();

            this.UpdateSelector_INTERNAL();
        }

        /// <summary>
        /// Clear runs with withSelector false, so the current focus survives and AddSelector can
        /// show it again. Back then uses the window's back behaviour, Action clicks the focused
        /// component, and movement uses both axes.
        /// </summary>
        public void Reset() {

            if (this.resetToDefaults == true) {

                this.Clear(withSelector: false);

                this.AddBackButton(null);
                this.AddAction(null);
                this.AddSelector(axis: Axis.Both);

            }

        }

        public void SetManualState(bool manualShowState) {

            this.manualShowState = manualShowState;

        }

        private void OnJoystickConnected(Rewired.Player player) {
            
            // Ignored unless the window is active and automatic showing is allowed. The connected
            // flag is read again because the event may concern a player other than slot 0.
            if (this.GetWindow().GetActiveState() == ActiveState.Active && this.manualShowState == true) {

                if (JoystickInputModule.isJoystickConnected[0]) {

                    this.Show_INTERNAL();

                }

            }

        }

        private void OnJoystickDisconnected(Rewired.Player player) {

            if (this.GetWindow().GetActiveState() == ActiveState.Active && this.manualShowState == true) {

                // A disconnect on another player leaves slot 0 connected, so the hints are shown
                // again instead of hidden.
                if (JoystickInputModule.isJoystickConnected[0] == false) {

                    this.Hide_INTERNAL();

                } else {

                    this.Show_INTERNAL();

                }

            }

        }

        /// <summary>
        /// Keeps the selector canvas one step behind the hint canvas. For example, depth 10 gives
        /// the hints an order delta of 10 and the selector 9. Init is called after each change so
        /// the new value takes effect.
        /// </summary>
        public void SetDepth(int depth) {

            this.canvasLinker.orderDelta = depth;
            this.canvasLinker.Init();

            this.selectorCanvasLinker.orderDelta = depth - 1;
            this.selectorCanvasLinker.Init();

        }

        public void SetLayoutHorizontal() {

            this.UpdateSelector_INTERNAL();

        }

        public void SetLayoutVertical() {

            this.UpdateSelector_INTERNAL();

        }

        /// <summary>
        /// The linked component is resolved to its IWindowNavigation before delegating. A component
        /// that is not a navigation passes null, which only adds the selector items.
        /// </summary>
        public void AddSelector(LinkerComponent navigationSelected, Axis axis) {

	        this.AddSelector(navigationSelected.Get<IWindowNavigation>(), axis);

        }

        public void AddSelector(WindowComponent navigationSelected, Axis axis)
        {

            this.AddSelector(navigationSelected as IWindowNavigation, axis);

        }

        public void AddSelector(IWindowNavigation navigationSelected, Axis axis = Axis.Both) {

            // The axis is stored on every call, even when the selector items already exist, so
            // UpdateAxis always reflects the latest request.
            this.axis = axis;

            if (this.selectorAdded == false) {

                this.selectorAdded = true;

                this.Add(selectorItem);
                // Removing first ensures the Move event holds only this handler, even if callers
                // subscribed to Move earlier.
                this.Unsubscribe(DefaultEvent.Move);
                // The handler sends the navigation first. Only when that succeeds and the Move
                // hint is visible does it move the selector to the neighbour in that direction.
                this.Subscribe(DefaultEvent.Move, (NavigationSide direction) => {

                    bool success = false;
                    if (this.navigationSelected != null) {

                        success = this.navigationSelected.NavigateSendEvents(this.navigationSelected, direction);

                    }

                    if (success == true) {

                        var item = this.FindByKey(Manager.InputKey.Move);
                        if (item != null && item.IsVisible() == true) {

                            var selectorComponent = this.navigationSelected.GetNavigation(direction);
                            if (selectorComponent != null) {

                                this.ShowSelector(selectorComponent);

                            }

                        }

                    }

                });

                this.AddHorizontal();
                this.AddVertical();

            }

            this.UpdateAxis();
            
            // With a null navigation the focus and selector are left unchanged.
            if (navigationSelected != null) this.ShowSelector(navigationSelected);

	    }

        public void AddSelector(Axis axis) {

            this.AddSelector((IWindowNavigation)null, axis);

        }

        /// <summary>
        /// All three movement hints are hidden first, so exactly one stays visible afterwards. Any
        /// axis value other than the three known ones leaves all three hidden.
        /// </summary>
        public void UpdateAxis() {

            this.SetBothAxisState(false);
            this.SetHorizontalAxisState(false);
            this.SetVerticalAxisState(false);

            if (this.axis == Axis.Both) {

                this.SetBothAxisState(true);

            } else if (this.axis == Axis.Horizontal) {

                this.SetHorizontalAxisState(true);

            } else if (this.axis == Axis.Vertical) {

                this.SetVerticalAxisState(true);

            }

        }

        /// <summary>
        /// The handler ignores Up and Down. For Left or Right, the optional callback runs before
        /// navigation, whether or not navigation succeeds, and the selector moves only if
        /// navigation succeeds and the horizontal hint is visible.
        /// </summary>
        public void AddHorizontal(System.Action<NavigationSide> callback = null) {

            this.Add(selectorHorizontalItem);
            this.Unsubscribe(DefaultEvent.MoveHorizontal);
            this.Subscribe(DefaultEvent.MoveHorizontal, (NavigationSide direction) => {

                if (direction == NavigationSide.Left || direction == NavigationSide.Right) {

                    if (callback != null) callback(direction);

                    bool success = false;
                    if (this.navigationSelected != null) {

                        success = this.navigationSelected.NavigateSendEvents(this.navigationSelected, direction);

                    }

                    if (success == true) {

                        var item = this.FindByKey(Manager.InputKey.MoveHorizontal);
                        if (item != null && item.IsVisible() == true) {

                            var selectorComponent = this.navigationSelected.GetNavigation(direction);
                            if (selectorComponent != null)
                            {

                                this.ShowSelector(selectorComponent);

                            }

                        }

                    }

                }

            });

        }

        /// <summary>
        /// Mirrors AddHorizontal for Up and Down, checking the vertical hint's visibility before
        /// moving the selector.
        /// </summary>
        public void AddVertical(System.Action<NavigationSide> callback = null) {

            this.Add(selectorVerticalItem);
            this.Unsubscribe(DefaultEvent.MoveVertical);
            this.Subscribe(DefaultEvent.MoveVertical, (NavigationSide direction) => {

                if (direction == NavigationSide.Up || direction == NavigationSide.Down) {

                    if (callback != null) callback(direction);

                    bool success = false;
                    if (this.navigationSelected != null) {

                        success = this.navigationSelected.NavigateSendEvents(this.navigationSelected, direction);

                    }

                    if (success == true) {

                        var item = this.FindByKey(Manager.InputKey.MoveVertical);
                        if (item != null && item.IsVisible() == true) {

                            var selectorComponent = this.navigationSelected.GetNavigation(direction);
                            if (selectorComponent != null)
                            {

                                this.ShowSelector(selectorComponent);

                            }

                        }

                    }

                }

            });

        }

        /// <summary>
        /// Does nothing when no hint for the key exists yet, so it is safe to call before
        /// AddSelector.
        /// </summary>
        public void SetHorizontalAxisState(bool state) {
            
            var item = this.FindByKey(Manager.InputKey.MoveHorizontal);
            if (item != null) {

                item.ShowHide(state);

            }

        }

        public void SetVerticalAxisState(bool state) {

            var item = this.FindByKey(Manager.InputKey.MoveVertical);
            if (item != null) {

                item.ShowHide(state);

            }

        }

        public void SetBothAxisState(bool state) {

            var item = this.FindByKey(Manager.InputKey.Move);
            if (item != null) {

                item.ShowHide(state);

            }

        }

        /// <summary>
        /// Comparing as object checks reference identity and skips any overloaded equality. Passing
        /// forced true re-runs the whole sequence on the component that is already focused.
        /// </summary>
        public void ShowSelector(IWindowNavigation navigationSelected, bool forced = false) {

            if ((object)this.navigationSelected == (object)navigationSelected && forced == false) return;

            bool needToSetAction = false;
            bool deselect = false;
            bool customSelector = false;

            // Clear old navigation selector
            var interactableOld = this.navigationSelected as IInteractableComponent;
            // Tracks whether an interactable was focused before. The Action hint and its default
            // click handler are reinstalled only when focus comes from a non-interactable or empty
            // state.
            if (interactableOld != null) {

                interactableOld.SetHoverExit();
                WindowSystemInput.Deselect(interactableOld);

                deselect = true;

            }
            
            if (this.navigationSelected != null) {

                if (this.navigationSelected.HasNavigationCustomSelector() == true) {

                    var selectorObject = this.navigationSelected.GetNavigationCustomSelectorObject();
                    if (selectorObject != null) {

                        selectorObject.Hide();

                    }

                }

                // The old component gets its leave notification before the field is replaced, and
                // the new one gets its enter notification only at the end.
                this.navigationSelected.OnNavigationLeave();

            }

            // Anything that is not a WindowComponentNavigation becomes null here, leaving nothing
            // focused.
            this.navigationSelected = navigationSelected as WindowComponentNavigation;

            if (this.navigationSelected != null && this.navigationSelected.HasNavigationCustomSelector() == true) {

                var selectorObject = this.navigationSelected.GetNavigationCustomSelectorObject();
                if (selectorObject != null) {

                    selectorObject.Show();

                }

                customSelector = true;

            }

            // Add Action to navigation selected
		    var interactable = this.navigationSelected as IInteractableComponent;
		    if (interactable != null) {

                interactable.SetHoverEnter();
                WindowSystemInput.Select(interactable);

                if (deselect == false) {

                    needToSetAction = true;

                }

                // The Action hint is shown only when the focused component can be interacted with
                // and has events.
                if (interactable.IsInteractableAndHasEvents() == false) {
                    
                    this.Hide(this.actionItem.key);

                } else {

                    this.Show(this.actionItem.key);

                }


                // When the component declares control of a side, both branches end with the
                // horizontal and vertical hints shown and the combined Move hint hidden. Otherwise
                // the hints follow the stored axis.
                if (interactable.IsNavigationControlSide(NavigationSide.Left) == true || interactable.IsNavigationControlSide(NavigationSide.Right) == true) {

                    this.SetBothAxisState(false);
                    this.SetHorizontalAxisState(true);
                    this.SetVerticalAxisState(true);

                } else if (interactable.IsNavigationControlSide(NavigationSide.Up) == true || interactable.IsNavigationControlSide(NavigationSide.Down) == true) {

                    this.SetBothAxisState(false);
                    this.SetVerticalAxisState(true);
                    this.SetHorizontalAxisState(true);

                } else {

                    this.UpdateAxis();

                }

            }

            // Set action to navigation selected
            if (needToSetAction == true) {

                this.Add(this.actionItem);
                this.SetActionDefault();

            }

            // A component with its own selector object hides the shared selector. Otherwise the
            // shared selector is shown and snapped to the component at once.
            if (customSelector == true) {

                this.selector.Hide();

            } else {

                this.selector.Show();
                this.UpdateSelector_INTERNAL();

            }

            if (this.navigationSelected != null) {

                this.navigationSelected.OnNavigationEnter();

            }

        }

	    /// <summary>
	    /// Hides the overlay and drops the focus without hover exit, deselect or leave
	    /// notifications.
	    /// </summary>
	    public void HideSelector() {

		    this.selector.Hide();
            this.navigationSelected = null;

	    }

        /// <summary>
        /// Called every frame so the selector follows a focused component that moves or animates.
        /// </summary>
        public void LateUpdate() {

		    this.UpdateSelector_INTERNAL();

	    }

	    private void UpdateSelector_INTERNAL() {
            
		    if (this.navigationSelected != null) {

			    SetSelectorTo_INTERNAL(this.navigationSelected.GetRectTransform());

		    }

	    }

	    /// <summary>
	    /// Nothing is copied while the selector is missing or hidden. World position is copied, but
	    /// rotation and scale are copied as local values.
	    /// </summary>
	    private void SetSelectorTo_INTERNAL(RectTransform rect) {

		    if (this.selector == null) return;
            if (this.selector.IsVisible() == false) return;

		    var tr = this.selector.GetRectTransform();

		    // The size is taken from rect.rect.size, the actual laid-out size, rather than from
		    // the source's sizeDelta.
		    tr.sizeDelta = rect.rect.size;
		    tr.position = rect.position;
		    tr.localRotation = rect.localRotation;
		    tr.localScale = rect.localScale;
            tr.pivot = rect.pivot;

	    }

	    public void AddDefaults() {

		    // Default buttons call RaiseEvent directly, so unlike Add(Item) they skip the
		    // window-state check and funcEventsFilter.
		    foreach (var item in this.defaultButtons) {
                
			    this.Add(item.playerIndex, item.key, item.caption, (NavigationSide d) => {

				    this.RaiseEvent(item.@event, d);

			    });

            }

		    // Subscribe options
            this.Unsubscribe(DefaultEvent.Options);
            this.Subscribe(DefaultEvent.Options, (NavigationSide direction) => {

                WindowSystem.Show<MW2.UI.Menu.PopupMenu.PopupMenuScreen>();

            });
            
            this.Unsubscribe(DefaultEvent.Profile);
            this.Subscribe(DefaultEvent.Profile, (NavigationSide direction) => {

                WindowSystem.Show<MW2.UI.Menu.ProfilePopup.ProfilePopupScreen>();

            });
		
	    }

	    /// <summary>
	    /// The prebuilt back and action items take priority over list items. After that, the first
	    /// list item with a matching key wins, and null means no hint exists for the key.
	    /// </summary>
	    private ConsoleItemKeyComponent FindByKey(Manager.InputKey inputKey) {

		    if (this.backButtonItem.key == inputKey) {

                if (this.backButtonItem.customItem != null) {

                    return this.backButtonItem.customItem;

                }

		    }
		
		    if (this.actionItem.key == inputKey) {

                if (this.actionItem.customItem != null) {

                    return this.actionItem.customItem;

                }

		    }

		    var list = this.list.GetItems<ConsoleItemKeyComponent>();
		    foreach (var item in list) {

			    var ss = item.GetInputKey();
			    if (ss == inputKey) return item;

		    }
		
		    return null;

	    }

	    /// <summary>
	    /// Does nothing if no hint exists for the key.
	    /// </summary>
	    public void SetCaption(Manager.InputKey inputKey, LocalizationKey caption) {

		    var item = this.FindByKey(inputKey);
		    if (item != null) item.SetCaption(caption);

	    }

	    /// <summary>
	    /// Replaces every handler for the event rather than adding to them.
	    /// </summary>
	    public void SetCallback(DefaultEvent @event, System.Action<NavigationSide> callback) {

		    this.Unsubscribe(@event);
		    this.Subscribe(@event, callback);

	    }

	    /// <summary>
	    /// defaultButtons must contain an entry whose event is Start, or First throws. The caption
	    /// is applied to the hint bound to key Y.
	    /// </summary>
	    public void SetStartDefault(System.Action<NavigationSide> callback) {

		    this.Unsubscribe(DefaultEvent.Start);
		    this.Subscribe(DefaultEvent.Start, callback);

		    this.SetCaption(Manager.InputKey.Y, this.defaultButtons.First(x => x.@event == DefaultEvent.Start).caption);

	    }

	    public void SetStartBuy(System.Action<NavigationSide> callback) {

		    this.Unsubscribe(DefaultEvent.Start);
		    this.Subscribe(DefaultEvent.Start, callback);

		    this.SetCaption(Manager.InputKey.Y, this.buyItem.caption);

	    }

	    /// <summary>
	    /// SetActionDefault first restores the Action hint's key and caption. Its click handler is
	    /// then removed and replaced by the given callback.
	    /// </summary>
	    public void SetAction(System.Action<NavigationSide> callback) {

		    this.SetActionDefault();

		    this.Unsubscribe(DefaultEvent.Action);
		    this.Subscribe(DefaultEvent.Action, callback);

	    }

	    public void AddStart() {

		    var item = this.defaultButtons.FirstOrDefault(x => x.key == Manager.InputKey.Y);
		    this.Add(item);

	    }

	    public void SetStart(System.Action<NavigationSide> callback) {

		    this.Unsubscribe(DefaultEvent.Start);
		    this.Subscribe(DefaultEvent.Start, callback);

	    }

	    /// <summary>
	    /// Without a callback, the Action press clicks the focused component through
	    /// SetActionDefault.
	    /// </summary>
	    public void AddAction(System.Action<NavigationSide> callback = null) {

		    this.Add(this.actionItem);

		    if (callback != null) {

			    this.SetCallback(DefaultEvent.Action, callback);

		    } else {

			    this.SetActionDefault();

		    }

	    }

	    /// <summary>
	    /// The press clicks the focused component only if it is a controller component that is
	    /// active and enabled. Anything else does nothing.
	    /// </summary>
	    public void SetActionDefault() {

		    this.Rewrite(DefaultEvent.Action, this.actionItem.key, this.actionItem.playerIndex, this.actionItem.key, this.actionItem.caption, (NavigationSide direction) => {

			    // Click
                if (this.navigationSelected is IInteractableControllerComponent && this.navigationSelected.isActiveAndEnabled == true) {

                    (this.navigationSelected as IInteractableControllerComponent).Click();

                }

		    });

	    }

        public void HideAll() {
            var items = this.list.GetItems<ConsoleItemKeyComponent>();
            foreach (var item in items) {
                item.Hide();
            }
        }

        public void ShowAll() {
            var items = this.list.GetItems<ConsoleItemKeyComponent>();
            foreach (var item in items) {
                item.Show();
            }
        }

        /// <summary>
        /// Hiding keeps the item and its press handler. Add with the same key shows it again.
        /// </summary>
        public void Hide(Manager.InputKey inputKey) {
            var item = this.FindByKey(inputKey);
            if (item != null) item.Hide();
        }

        public void Show(Manager.InputKey inputKey) {
            var item = this.FindByKey(inputKey);
            if (item != null) item.Show();
        }

	    /// <summary>
	    /// Drops every handler for the event, then retargets only the first list item holding
	    /// oldInputKey to the new key and caption, passing a null callback to SetInfo. The new
	    /// handler is subscribed to the event afterwards.
	    /// </summary>
	    public void Rewrite(DefaultEvent @event, Manager.InputKey oldInputKey, InputPlayerIndex playerIndex, Manager.InputKey inputKey, LocalizationKey caption, System.Action<NavigationSide> callback) {

            this.eventsKeys.Remove(@event);

            var list = this.list.GetItems<ConsoleItemKeyComponent>();
            foreach (var item in list) {

                if (item.GetInputKey() == oldInputKey) {

                    item.SetInfo(playerIndex, inputKey, caption, null);
                    break;

                }

            }

            this.Subscribe(@event, callback);

        }

	    public void AddBackButton(System.Action callback = null) {

		    // No Unsubscribe runs before this, so any Back handlers added earlier stay in place.
		    // Without a callback, the press runs the window's back button behaviour.
		    this.Add(this.backButtonItem);

		    if (callback != null) {

			    this.Subscribe(DefaultEvent.Back, (NavigationSide d) => {

				    callback();

			    });

		    } else {

			    this.Subscribe(DefaultEvent.Back, (NavigationSide d) => {

				    this.GetWindow().events.backButtonBehaviour.Call();

			    });

		    }

	    }

	    public void SetEventsFilter(Func<DefaultEvent, NavigationSide, bool> callback) {

		    this.funcEventsFilter = callback;

	    }

	    /// <summary>
	    /// Presses are dropped unless the window is both active and fully shown. With no filter
	    /// installed, every press passes.
	    /// </summary>
	    public void FilterEvent(DefaultEvent @event, NavigationSide side) {

		    if (this.GetWindow().GetActiveState() != ActiveState.Active ||
			    this.GetWindow().GetState() != WindowObjectState.Shown) return;

		    if (this.funcEventsFilter == null || this.funcEventsFilter(@event, side) == true) {

			    this.RaiseEvent(@event, side);

		    }

	    }

	    /// <summary>
	    /// The item's press goes through FilterEvent and then raises the item's configured event.
	    /// </summary>
	    public void Add(Item item) {

		    this.Add(item.playerIndex, item.key, item.caption, (NavigationSide d) => {

			    this.FilterEvent(item.@event, d);

		    });

	    }

	    public void Add(InputPlayerIndex playerIndex, Manager.InputKey inputKey, LocalizationKey caption, Action callback) {
		
		    this.Add(playerIndex, inputKey, caption, (NavigationSide d) => {

			    callback();

		    });

	    }

	    public void Add(InputPlayerIndex playerIndex, Manager.InputKey inputKey, LocalizationKey caption, Action<NavigationSide> callback) {

		    // An existing hint for the same key is updated and shown again instead of a duplicate
		    // being added, so each key has at most one item.
		    var item = this.FindByKey(inputKey);
		    if (item != null) {

			    item.SetInfo(playerIndex, inputKey, caption, callback);
                item.Show();

		    } else {

			    var newItem = this.list.AddItem<ConsoleItemKeyComponent>(true);

                // Directional and stick keys get hold set before SetInfo. Other keys keep the
                // item's default.
                if (
                    inputKey == Manager.InputKey.Move ||
                    inputKey == Manager.InputKey.MoveHorizontal ||
                    inputKey == Manager.InputKey.MoveVertical ||
                    inputKey == Manager.InputKey.RightMove ||
                    inputKey == Manager.InputKey.RightMoveHorizontal ||
                    inputKey == Manager.InputKey.RightMoveVertical ||
                    inputKey == Manager.InputKey.Right ||
                    inputKey == Manager.InputKey.Left ||
                    inputKey == Manager.InputKey.Up ||
                    inputKey == Manager.InputKey.Down
                ) {

                    newItem.hold = true;

                }

			    newItem.SetInfo(playerIndex, inputKey, caption, callback);

            }

	    }

	    /// <summary>
	    /// Only hides the hint. The item and any event handlers remain.
	    /// </summary>
	    public void Remove(Item item) {
		
		    var _item = this.FindByKey(item.key);
		    if (_item != null) _item.Hide();

	    }

	    public void Clear(bool withSelector = true) {

		    // Each item is cleared before the list is emptied. Handlers are dropped so they cannot
		    // be raised for hints that no longer exist.
		    for (int i = 0; i < this.list.Count(); ++i) {

			    var item = this.list.GetItem<ConsoleItemKeyComponent>(i);
			    item.Clear();

		    }

		    this.list.Clear();
		    this.eventsKeys.Clear();

		    // withSelector false keeps the focused component so Reset can restore it. The selector
		    // items are always marked as not added.
		    if (withSelector == true) this.navigationSelected = null;
		    this.selectorAdded = false;

	    }

	    public void Subscribe(DefaultEvent @event, Action<NavigationSide> callback) {

		    System.Action<NavigationSide> value;
		    if (this.eventsKeys.TryGetValue(@event, out value) == true) {

			    value += callback;

		    } else {

			    // A new entry starts as an empty delegate combined with the callback, so the
			    // stored value is never null.
			    value = (NavigationSide direction) => { };
			    value += callback;
			    this.eventsKeys.Add(@event, value);

		    }

	    }

	    public void Unsubscribe(DefaultEvent @event) {
		
		    this.eventsKeys.Remove(@event);

	    }

	    public void Unsubscribe(DefaultEvent @event, Action<NavigationSide> callback) {

		    // Removing a callback that was never added leaves the entry unchanged.
		    if (this.eventsKeys.ContainsKey(@event) == true) {

			    this.eventsKeys[@event] -= callback;

		    }

	    }

	    /// <summary>
	    /// Raising an event with no entry does nothing. The stored delegate runs every callback
	    /// combined into it.
	    /// </summary>
	    public void RaiseEvent(DefaultEvent @event, NavigationSide direction) {

		    if (this.eventsKeys.ContainsKey(@event) == true) {

			    this.eventsKeys[@event](direction);

		    }
	
	    }

        /// <summary>
        /// Listeners are added and removed through RegisterNoInput, RegisterInput and their
        /// Unregister methods, and all are cleared in OnDeinit.
        /// </summary>
        private readonly ComponentEvent noInputCallback = new ComponentEvent();
        private readonly ComponentEvent inputCallback = new ComponentEvent();

    }

}
