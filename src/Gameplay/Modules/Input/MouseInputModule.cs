/*
 * Turns Rewired mouse input into queued MouseEventData snapshots and replays them to static
 * listeners once per processed frame. Rewired callbacks and the per-frame position poll all change
 * one shared live state object. AddEvent copies that object into an instance from a reusable pool
 * before appending it to the execute queue. ProcessInput only raises a flag, and LateUpdate then
 * drains the queue in order; a Down or Click over certain UI elements instead discards the rest of
 * the queue and resets the live button and drag state. Initialize must run after Awake has stored
 * the instance, and Restart re-registers the Rewired delegates and refills the pool.
 */
using Battle = MW2.Gameplay.Battle;
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components.Events;
using MW2.Database.Input;
using MW2.UI.Gameplay.HUD;
using MW2.UI.EditorTools.Components;
using UnityEngine.UI;
using UnityEngine.UI.Windows.Components;

namespace MW2.Gameplay.Modules.Input
{
    public class MouseInputModule : AdvancedWindowSystemInputModule
    {
        #region Events
        /// <summary>
        /// Mutable mouse state. The module keeps one live instance and clones it into pooled
        /// copies, so queued events keep the values they had when they were queued.
        /// </summary>
        public class MouseEventData
        {
            public enum MouseEventType
            {
                Down,
                Click,
                Up,
                Move,
                BeginDrag,
                Drag,
                EndDrag,
                Scroll
            }

            /// <summary>
            /// Bit flags stored in one byte so several buttons can be held at once; for example,
            /// Left and Right together give 3.
            /// </summary>
            public enum Button : byte
            {
                Left = 1 << 0,
                Right = 1 << 1,
                Middle = 1 << 2,
                KeyboardLeftShift = 1 << 3,
            }
            
            /// <summary>
            /// Lazily cached local player. Clone does not copy it, so each pooled copy resolves and
            /// keeps its own.
            /// </summary>
            private Player _actor = null;

            public MouseEventType mouseEventType;
            
            public Vector2 position;
            public Vector2 mouseDownPosition;
            public float verticalScroll;

            public Button pressedButton;

            public bool isDoubleClick;
            public bool isDragging;

            public PointerEventData.InputButton actionButton;

            /// <summary>
            /// Resolves to the first local player of the current battle on first read and keeps it
            /// until Reset. It returns null while there is no battle or no local player list, and
            /// that null is not cached.
            /// </summary>
            public Player actor
            {
                get
                {
                    if (_actor != null)
                        return _actor;
                    
                    if(Battle.current == null || Battle.current.players.localPlayers == null)
                        return null;
                    
                    return _actor = Battle.current.players.localPlayers[0];
                }
            }

            public bool isLeftButtonPressed
            {
                get { return (pressedButton & Button.Left) != 0; }
                set { SetButtonState(Button.Left, value); }
            }

            public bool isRightButtonPressed
            {
                get { return (pressedButton & Button.Right) != 0; }
                set { SetButtonState(Button.Right, value); }
            }

            public bool isMiddleButtonPressed
            {
                get { return (pressedButton & Button.Middle) != 0; }
                set { SetButtonState(Button.Middle, value); }
            }

            public bool CheckAnyButton(Button button)
            {
                return (pressedButton & button) != 0;
            }
            
            /// <summary>
            /// True only when every requested bit is set: with only Left held, CheckAllButtons(Left
            /// | Right) is false while CheckAnyButton gives true.
            /// </summary>
            public bool CheckAllButtons(Button button)
            {
                return (pressedButton & button) == button;
            }

            /// <summary>
            /// Sets or clears one flag without touching the others; clearing Left from Left|Right
            /// (3) gives 3 &amp; ~1 = 2, leaving Right held.
            /// </summary>
            public void SetButtonState(Button button, bool pressed)
            {
                if (pressed)
                {
                    pressedButton = (Button)((byte)pressedButton | (byte)button);
                }
                else
                {
                    pressedButton = (Button)((byte)pressedButton & ~(byte)button);
                }
            }

            /// <summary>
            /// Copies every public field but not the cached actor, so a reused pooled instance
            /// keeps whatever actor it resolved earlier.
            /// </summary>
            public void Clone(MouseEventData mouseEventData)
            {
                mouseEventType = mouseEventData.mouseEventType;
                position = mouseEventData.position;
                mouseDownPosition = mouseEventData.mouseDownPosition;
                verticalScroll = mouseEventData.verticalScroll;

                pressedButton = mouseEventData.pressedButton;

                isDoubleClick = mouseEventData.isDoubleClick;
                isDragging = mouseEventData.isDragging;
                actionButton = mouseEventData.actionButton;
            }

            /// <summary>
            /// Only drops the cached actor so the next read looks it up again; button, position and
            /// drag fields stay as they are.
            /// </summary>
            public void Reset()
            {
                _actor = null;
            }

            /// <summary>
            /// Calls SetLastInputSource with index 0 and keyboard-and-mouse before dispatching to
            /// the static event matching the type. It returns false only for a type outside the
            /// listed cases.
            /// </summary>
            public bool Execute()
            {
                JoystickInputModule.SetLastInputSource(0, InputSource.KeyboardAndMouse, null, true);
                switch (mouseEventType)
                {
                    case MouseEventType.Click:
                        onClickEvent.Invoke(this);
                        return true;
                    case MouseEventType.Down:
                        onDownEvent.Invoke(this);
                        return true;
                    case MouseEventType.Up:
                        onUpEvent.Invoke(this);
                        return true;
                    case MouseEventType.BeginDrag:
                        onBeginDragEvent.Invoke(this);
                        return true;
                    case MouseEventType.Drag:
                        onDragEvent.Invoke(this);
                        return true;
                    case MouseEventType.EndDrag:
                        onEndDragEvent.Invoke(this);
                        return true;
                    case MouseEventType.Move:
                        onMoveEvent.Invoke(this);
                        return true;
                    case MouseEventType.Scroll:
                        onScrollEvent.Invoke(this);
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Static listener lists used by both queued and direct dispatch; neither Restart nor
        /// ClearPools clears them.
        /// </summary>
        public static ComponentEvent<MouseEventData> onDownEvent = new ComponentEvent<MouseEventData>();
        public static ComponentEvent<MouseEventData> onClickEvent = new ComponentEvent<MouseEventData>();
        public static ComponentEvent<MouseEventData> onUpEvent = new ComponentEvent<MouseEventData>();
        public static ComponentEvent<MouseEventData> onMoveEvent = new ComponentEvent<MouseEventData>();
        public static ComponentEvent<MouseEventData> onBeginDragEvent = new ComponentEvent<MouseEventData>();
        public static ComponentEvent<MouseEventData> onDragEvent = new ComponentEvent<MouseEventData>();
        public static ComponentEvent<MouseEventData> onEndDragEvent = new ComponentEvent<MouseEventData>();
        public static ComponentEvent<MouseEventData> onScrollEvent = new ComponentEvent<MouseEventData>();
        #endregion
        #region variables

        /// <summary>
        /// Recycled event objects, seeded with ten entries. The pool can grow past that, because
        /// executed and discarded events are always returned here, including ones allocated while
        /// it was empty.
        /// </summary>
        private readonly LinkedList<MouseEventData> eventPool = new LinkedList<MouseEventData>();

        /// <summary>
        /// FIFO of snapshots waiting for ProcessMouse; it fills during Update-loop callbacks and
        /// drains in LateUpdate.
        /// </summary>
        private readonly LinkedList<MouseEventData> eventsToExecute = new LinkedList<MouseEventData>();

        /// <summary>
        /// Set by ProcessInput and consumed by LateUpdate, so the queue is drained at most once per
        /// ProcessInput call.
        /// </summary>
        private bool processInput;
        
        
        private bool isRewiredInited;
        /// <summary>
        /// Rewired player 0; its delegates are registered only once it reports a mouse.
        /// </summary>
        private Rewired.Player rewiredPlayer;
      
        private bool isEditorFlagInited = false;
        private bool isEditor = false;
        #endregion

        #region base mehtods
        public override bool IsModuleSupported()
        {
            return false;
        }

        public static MouseInputModule instance { get; private set; }

        /// <summary>
        /// Initialize goes through instance, so it requires this to have run first.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            instance = this;
        }

        public static void Initialize()
        {
            instance.Initialize_INTERNAL();
        }
        /// <summary>
        /// Live state shared by all Rewired callbacks and UpdateMousePos. It is never queued
        /// itself, only cloned by AddEvent.
        /// </summary>
        private readonly MouseEventData mouseEventData = new MouseEventData();
        
        private void Initialize_INTERNAL()
        {
            InitRewired();
            InitEventPool();
        }

        /// <summary>
        /// Needs a current battle; until one exists it returns without caching, so a later call
        /// tries again. Once cached, neither Restart, ClearPools nor OnDisable resets
        /// isEditorFlagInited.
        /// </summary>
        private void InitEditorFlag()
        {
            if (isEditorFlagInited)
                return;

            if (MW2.Gameplay.Battle.current == null)
                return;
            
            isEditor = MW2.Gameplay.Battle.current.HasMode(Battle.Mode.Editor);

            isEditorFlagInited = true;
        }

        /// <summary>
        /// Adds ten fresh objects on each call; Restart calls it after ClearPools so the pool
        /// starts again at ten.
        /// </summary>
        private void InitEventPool()
        {
            for (int i = 0; i < 10; i++)
            {
                var mouseEventData = new MouseEventData();
                eventPool.AddLast(mouseEventData);
            }
        }

        /// <summary>
        /// Drops pooled and pending events; AddEvent then allocates new objects until executed ones
        /// refill the pool.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            
            eventPool.Clear();
            eventsToExecute.Clear();
        }
        
        public void ClearPools()
        {
            eventPool.Clear();
            eventsToExecute.Clear();
            mouseEventData.Reset();
        }
        
        /// <summary>
        /// ClearDelegates must come first because it skips unregistering once isRewiredInited is
        /// false. The explicit reset covers the case where it returned early, so InitRewired always
        /// retries.
        /// </summary>
        public void Restart()
        {
            ClearDelegates();
            ClearPools();
            isRewiredInited = false;

            InitRewired();
            InitEventPool();
        }

        /// <summary>
        /// Any active touch suppresses all queued mouse events. The bounds are inclusive, so a
        /// position exactly at Screen.width or Screen.height still counts as on screen. Up and
        /// EndDrag are queued even off screen.
        /// </summary>
        private void AddEvent(MouseEventData origin, MouseEventData.MouseEventType eventType)
        {
            if (CheckTouch())
                return;

            // если перетаскивание / нажатие / клик, а позиция указателя вышла за пределы экрана
            // то не добавлять такое событие в очередь обработки
            bool isReadyToSkip = eventType == MouseEventData.MouseEventType.BeginDrag ||
                                 eventType == MouseEventData.MouseEventType.Drag      ||
                                 eventType == MouseEventData.MouseEventType.Down      ||
                                 eventType == MouseEventData.MouseEventType.Click;

            if (isReadyToSkip)
            {
                if (origin.position.x < 0f || origin.position.x > Screen.width ||
                    origin.position.y < 0f || origin.position.y > Screen.height)
                    return;
            }

            // Reuses the oldest pooled object, or allocates one when the pool is empty; the
            // snapshot is copied from origin and then given the requested type.
            MouseEventData mouseEventData = null;
            if (eventPool.Count == 0)
            {
                mouseEventData = new MouseEventData();
            }
            else
            {
                mouseEventData = eventPool.First.Value;
                eventPool.RemoveFirst();
            }

            mouseEventData.Clone(origin);
            mouseEventData.mouseEventType = eventType;
            eventsToExecute.AddLast(mouseEventData);
        }
        #endregion

        #region Rewired
        /// <summary>
        /// Does nothing once initialized. If player 0 has no mouse, the flag stays false and no
        /// delegates are added, so a later Restart or Initialize can try again.
        /// </summary>
        private void InitRewired()
        {
            if (isRewiredInited)
                return;

            rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);

            if (rewiredPlayer.controllers.hasMouse)
            {
                isRewiredInited = true;

                // Action ids are looked up by name. Each button gets press, double-press and
                // release handlers, while the wheel handler fires whenever its axis is non-zero.
                int leftClickId = Rewired.ReInput.mapping.GetActionId("LeftClick");
                int rightClickId = Rewired.ReInput.mapping.GetActionId("RightClick");
                int scrollActionId = Rewired.ReInput.mapping.GetActionId("MouseWheel");
                
                rewiredPlayer.AddInputEventDelegate(OnLeftMousePressed, Rewired.UpdateLoopType.Update, InputActionEventType.ButtonPressed,
                    leftClickId);
                rewiredPlayer.AddInputEventDelegate(OnLeftMouseDoublePressed, Rewired.UpdateLoopType.Update, InputActionEventType.ButtonDoublePressed, leftClickId);
                rewiredPlayer.AddInputEventDelegate(OnLeftMouseReleased, Rewired.UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, leftClickId);

                rewiredPlayer.AddInputEventDelegate(OnRightMousePressed, Rewired.UpdateLoopType.Update,
                    InputActionEventType.ButtonPressed, rightClickId);
                rewiredPlayer.AddInputEventDelegate(OnRightMouseDoublePressed, Rewired.UpdateLoopType.Update, InputActionEventType.ButtonDoublePressed, rightClickId);
                rewiredPlayer.AddInputEventDelegate(OnRightMouseReleased, Rewired.UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, rightClickId);

                rewiredPlayer.AddInputEventDelegate(OnMouseWheel, Rewired.UpdateLoopType.Update, InputActionEventType.AxisActive, scrollActionId);
            }
        }

        /// <summary>
        /// Removes every handler added by InitRewired and forgets the player, so the next
        /// InitRewired fetches it again.
        /// </summary>
        private void ClearDelegates()
        {
            if(!isRewiredInited || rewiredPlayer == null)
                return;
            
            rewiredPlayer.RemoveInputEventDelegate(OnLeftMousePressed);
            rewiredPlayer.RemoveInputEventDelegate(OnLeftMouseDoublePressed);
            rewiredPlayer.RemoveInputEventDelegate(OnLeftMouseReleased);
            rewiredPlayer.RemoveInputEventDelegate(OnRightMousePressed);
            rewiredPlayer.RemoveInputEventDelegate(OnRightMouseDoublePressed);
            rewiredPlayer.RemoveInputEventDelegate(OnRightMouseReleased);
            rewiredPlayer.RemoveInputEventDelegate(OnMouseWheel);
            rewiredPlayer = null;
            isRewiredInited = false;
        }

        /// <summary>
        /// Zeroes the scroll each frame so a wheel value set by OnMouseWheel is not copied into
        /// snapshots on later frames.
        /// </summary>
        private void Update()
        {
            mouseEventData.verticalScroll = 0f;

            UpdateMousePos();
        }

        private void UpdateMousePos()
        {
            // Skips while Rewired is not set up or a touch is active.
            if (rewiredPlayer == null || !isRewiredInited || rewiredPlayer.controllers == null)
                return;

            if (UnityEngine.Input.touchCount != 0)
                return;

            Rewired.Mouse playerMouse = rewiredPlayer.controllers.Mouse;
            Vector2 mousePos = playerMouse.screenPosition;
            // Ignores movement whose squared length is under 0.001, about 0.03 pixels: a move of
            // (0.02, 0.02) gives 0.0008 and is dropped.
            if ((mouseEventData.position - mousePos).sqrMagnitude < 0.001f)
                return;

            // Only movement with a button held reports keyboard and mouse as the last input
            // source. It uses the battle's touchOwner index, 0 when that is null, or the Rewired
            // player id outside a battle.
            if (mouseEventData.CheckAnyButton(MouseEventData.Button.Left | MouseEventData.Button.Right | MouseEventData.Button.Middle))
            {
                if (MW2.Gameplay.Battle.current != null)
                {
                    var player = MW2.Gameplay.Battle.current.players.touchOwner;
                    int id = player != null ? player.index : 0;
                    JoystickInputModule.SetLastInputSource(id, InputSource.KeyboardAndMouse, null, true);
                }
                else
                {
                    JoystickInputModule.SetLastInputSource(rewiredPlayer.id, InputSource.KeyboardAndMouse, null, true);
                }
            }
                

            // The position is stored even outside a battle, but move and drag events are raised
            // only inside one.
            mouseEventData.position = mousePos;

            if (MW2.Gameplay.Battle.current == null)
                return;

            // Any exception from the listeners or from queuing is discarded, so the rest of the
            // frame still runs.
            try
            {
                // Move events go straight to listeners, bypassing the queue and the off-screen
                // filter.
                onMoveEvent.Invoke(mouseEventData);

                // With a button already held and no drag active yet this queues a Drag, and the
                // block below can queue a BeginDrag in the same frame.
                if (mouseEventData.CheckAnyButton(MouseEventData.Button.Left | MouseEventData.Button.Right) && !mouseEventData.isDragging)
                {
                    AddEvent(mouseEventData, MouseEventData.MouseEventType.Drag);
                }

                // Drag state follows the real Rewired buttons 0 and 1, not pressedButton. A change
                // toggles isDragging and queues BeginDrag or EndDrag, and a held button with no
                // change queues Drag.
                bool leftButtonPressed = playerMouse.GetButton(0);
                bool rightButtonDown = playerMouse.GetButton(1);
                bool isPressed = leftButtonPressed || rightButtonDown;
                if (mouseEventData.isDragging != isPressed)
                {
                    mouseEventData.isDragging = isPressed;
                    if (mouseEventData.isDragging)
                        AddEvent(mouseEventData, MouseEventData.MouseEventType.BeginDrag);
                    else
                        AddEvent(mouseEventData, MouseEventData.MouseEventType.EndDrag);
                }
                else if (mouseEventData.isDragging)
                {
                    AddEvent(mouseEventData, MouseEventData.MouseEventType.Drag);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Any active touch makes AddEvent drop mouse events.
        /// </summary>
        private static bool CheckTouch()
        {
            return UnityEngine.Input.touchCount > 0;
        }

        /// <summary>
        /// Both position and mouseDownPosition take the press point; later movement updates only
        /// position, so the two differ during a drag.
        /// </summary>
        private void OnLeftMousePressed(InputActionEventData inputActionEventData)
        {
            mouseEventData.isLeftButtonPressed = true;
            mouseEventData.isDoubleClick = false;
            mouseEventData.position = inputActionEventData.player.controllers.Mouse.screenPosition;
            mouseEventData.mouseDownPosition = inputActionEventData.player.controllers.Mouse.screenPosition;
            mouseEventData.actionButton = PointerEventData.InputButton.Left;
            AddEvent(mouseEventData, MouseEventData.MouseEventType.Down);
        }

        /// <summary>
        /// Queues a Click with isDoubleClick set; the flag stays on the live state until the next
        /// press or release clears it.
        /// </summary>
        private void OnLeftMouseDoublePressed(InputActionEventData inputActionEventData)
        {
            mouseEventData.position = inputActionEventData.player.controllers.Mouse.screenPosition;
            mouseEventData.mouseDownPosition = inputActionEventData.player.controllers.Mouse.screenPosition;
            mouseEventData.isLeftButtonPressed = true;
            mouseEventData.isDoubleClick = true;
            mouseEventData.actionButton = PointerEventData.InputButton.Left;
            AddEvent(mouseEventData, MouseEventData.MouseEventType.Click);
        }

        /// <summary>
        /// A release queues two events: EndDrag if a drag was active, otherwise Click. It then
        /// queues Up after the Left bit and double-click flag are cleared, so the first event still
        /// carries the Left bit.
        /// </summary>
        private void OnLeftMouseReleased(InputActionEventData inputActionEventData)
        {
            mouseEventData.position = inputActionEventData.player.controllers.Mouse.screenPosition;
            mouseEventData.actionButton = PointerEventData.InputButton.Left;
            if (mouseEventData.isDragging)
            {
                mouseEventData.isDragging = false;
                AddEvent(mouseEventData, MouseEventData.MouseEventType.EndDrag);
            }
            else
            {
                AddEvent(mouseEventData, MouseEventData.MouseEventType.Click);
            }

            mouseEventData.isLeftButtonPressed = false;
            mouseEventData.isDoubleClick = false;
            AddEvent(mouseEventData, MouseEventData.MouseEventType.Up);
        }

        /// <summary>
        /// Unlike the left handler, this leaves position as last recorded by movement or other
        /// handlers.
        /// </summary>
        private void OnRightMousePressed(InputActionEventData inputActionEventData)
        {
            mouseEventData.isRightButtonPressed = true;
            mouseEventData.isDoubleClick = false;
            mouseEventData.actionButton = PointerEventData. InputButton.Right;
            AddEvent(mouseEventData,MouseEventData.MouseEventType.Down);
        }

        private void OnRightMouseDoublePressed(InputActionEventData inputActionEventData)
        {
            mouseEventData.isRightButtonPressed = true;
            mouseEventData.isDoubleClick = true;
            mouseEventData.actionButton = PointerEventData.InputButton.Right;
            AddEvent(mouseEventData,MouseEventData.MouseEventType.Click);
        }
        /// <summary>
        /// Queues a Click only when Right is the sole flag set: with Left and Right held the value
        /// is 3, not 2, so no Click. Up is always queued, with Right cleared.
        /// </summary>
        private void OnRightMouseReleased(InputActionEventData inputActionEventData)
        {
            mouseEventData.actionButton = PointerEventData.InputButton.Right;
            
            if (mouseEventData.pressedButton == MouseEventData.Button.Right)
            {
                AddEvent(mouseEventData,MouseEventData.MouseEventType.Click);
            }
            mouseEventData.isRightButtonPressed = false;
            mouseEventData.isDoubleClick = false;
            AddEvent(mouseEventData,MouseEventData.MouseEventType.Up);
        }

        /// <summary>
        /// Scroll bypasses the queue and the UI filter in ProcessMouse and reaches listeners
        /// immediately; exceptions from listeners are discarded.
        /// </summary>
        private void OnMouseWheel(InputActionEventData inputActionEventData)
        {
            mouseEventData.position = inputActionEventData.player.controllers.Mouse.screenPosition;
            mouseEventData.verticalScroll = inputActionEventData.GetAxis();

            try
            {
                onScrollEvent.Invoke(mouseEventData);
            }
            catch (Exception)
            {

            }
        }
        #endregion
        /// <summary>
        /// Running in LateUpdate lets every event queued during this frame's Update-loop callbacks
        /// run together in one pass.
        /// </summary>
        public void LateUpdate()
        {
            if (!processInput)
                return;

            ProcessMouse();
            processInput = false;
        }

        public override void ProcessInput()
        {
            processInput = true;
        }

        /// <summary>
        /// If the active input module is not a WindowSystemInputModule, the queue is left untouched
        /// for a later pass.
        /// </summary>
        public void ProcessMouse()
        {
            LinkedListNode<MouseEventData> listNode = eventsToExecute.First;
            if (listNode == null)
                return;

            if (!(UnityEngine.EventSystems.EventSystem.current.currentInputModule is WindowSystemInputModule))
                return;
            
            // Events run in queue order. Each is executed, returned to the pool and removed, so
            // listNode is always the queue head.
            while (listNode != null)
            {
                if (MW2.Gameplay.Battle.current != null)
                {
                    // In a battle, a Down or Click whose raycast hits a blocking UI element
                    // cancels that event and every later one in the queue; events earlier in the
                    // queue have already executed.
                    if (listNode.Value.mouseEventType == MouseEventData.MouseEventType.Click ||
                        listNode.Value.mouseEventType == MouseEventData.MouseEventType.Down)
                    {
                        InitEditorFlag();
                        
                        RaycastResult raycastResult = (UnityEngine.EventSystems.EventSystem.current.currentInputModule as WindowSystemInputModule).GetCurrentRaycast(-1);
                        GameObject gameObject = raycastResult.gameObject;
                        if (gameObject != null)
                        {
                            // Outside editor mode a building menu blocks the event, and in editor
                            // mode villages and zones block it. Buttons and input fields block it
                            // in both modes.
                            if (!isEditor)
                            {
                                BuildingMenuComponent buildingMenuComponent =
                                    ME.Utilities.FindReferenceParent<BuildingMenuComponent>(gameObject);
                                if (buildingMenuComponent != null)
                                {
                                    MoveNodesFromExecuteToPool();
                                    return;
                                }
                            }
                            else
                            {
                                VillagesComponent villagesComponent =
                                    ME.Utilities.FindReferenceParent<VillagesComponent>(gameObject);
                                
                                ZonesComponent zonesComponent =
                                    ME.Utilities.FindReferenceParent<ZonesComponent>(gameObject);

                                if (villagesComponent != null ||
                                    zonesComponent != null)
                                {
                                    MoveNodesFromExecuteToPool();
                                    return;
                                }

                            }
                            
                            UnityEngine.UI.Button button = ME.Utilities.FindReferenceParent<UnityEngine.UI.Button>(gameObject);
                            UnityEngine.UI.Windows.Components.InputFieldComponent inputFieldComponent =
                                ME.Utilities.FindReferenceParent<UnityEngine.UI.Windows.Components.InputFieldComponent>(gameObject);

                            if (button != null ||
                                inputFieldComponent != null)
                            {
                                MoveNodesFromExecuteToPool();
                                return;
                            }
                        }
                    }
                }
                
                listNode.Value.Execute();
                eventPool.AddLast(listNode.Value);
                
                eventsToExecute.RemoveFirst();
                listNode = eventsToExecute.First;
            }
        }

        /// <summary>
        /// Besides recycling the queue, this clears the live button, double-click and drag state.
        /// If a button is still held, the next moving UpdateMousePos sees isDragging false and
        /// queues a BeginDrag, while the held-button Drag check no longer fires because
        /// pressedButton is 0.
        /// </summary>
        private void MoveNodesFromExecuteToPool()
        {
            mouseEventData.pressedButton = 0;
            mouseEventData.isDoubleClick = false;
            mouseEventData.isDragging = false;
            while (eventsToExecute.Count > 0)
            {
                eventPool.AddLast(eventsToExecute.First.Value);
                eventsToExecute.RemoveFirst();
            }
        }
    }
}
