/*
 * Turns Rewired player and controller state into per-player game input: which device each player
 * last used, which joysticks are attached, the active input mode, and the stick and button events
 * sent to the battle or to a PlayerInput. Awake stores the single instance and a default source.
 * The static Initialize must run after that: it loads input configs, builds one InputHandler per
 * non-system Rewired player, seeds the connection flags, subscribes to connect and disconnect
 * events and starts two stick listeners. Per-player state lives in static eight-slot arrays
 * indexed by Rewired player id, and SetLastInputSource is the shared path through which source
 * changes raise their events. Each frame, Update raises onUpdate, which drives the stick
 * listeners.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ME;
using ME.Events;
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using MW2.Managers.Input;
using MW2.Database.Managers;
using Rewired;
using Action = MW2.Database.Input.Action;
using static MW2.Database.Input.Action;
using Platform = MW2.Database.Input.Platform;
using Mode = MW2.Database.Input.Mode;
using Debug = UnityEngine.Debug;

namespace MW2.Gameplay.Modules.Input {
    public class JoystickInputModule : AdvancedWindowSystemInputModule {
    
        public class ControllerStateChanged : SimpleEvent<Rewired.Player> { }

        public class OnLastInputSourceChanged : SimpleEvent<int, MW2.Database.Input.InputSource> { }

        public class CommonEvent : SimpleEvent { }

        /// <summary>
        /// Values are single bits so they can be combined and tested with a bitwise AND against
        /// InputConfig.joystickModes in GetInputConfigByPlayerId.
        /// </summary>
        public enum JoystickMode : byte {
            None = 0,
            Full = 1,
            Half = 2,
            Dual = 4,
        }

        /// <summary>
        /// Filled from the database in Initialize_INTERNAL and searched in array order, so the
        /// first matching entry wins.
        /// </summary>
        private InputConfig[] inputConfigs;
        /// <summary>
        /// Overwritten by every parsed Rewired action in InitInputForPlayer, so it only ever
        /// describes the most recent one.
        /// </summary>
        public LastInputInfo lastInputInfo = new LastInputInfo();
        /// <summary>
        /// Returned by GetInputConfigByPlayerId when no loaded config matches both the player's
        /// joystick mode and platform.
        /// </summary>
        public InputConfig defaultInputConfig;
        /// <summary>
        /// Non-system Rewired players captured in InitRewired; the axis listeners index their
        /// per-player state by position in this list.
        /// </summary>
        private IList<Rewired.Player> rewiredPlayers;

        public enum LayoutType : byte {
            Default = 0,
            UnitsMove = 1,
            UpgradeMenu = 2,
            SkillsMenu = 3,
            SetSkill = 4,
        }

        /// <summary>
        /// Watches one pair of stick actions for every Rewired player. It turns crossing the
        /// dead-zone threshold into Down or Up events, and holding past it into per-frame Analog
        /// events, and sends these to the battle root. It runs through the module's onUpdate event,
        /// which is its only link to the frame loop.
        /// </summary>
        private class AxisInputListener {

            private readonly JoystickInputModule module;
            private readonly IList<Rewired.Player> players;
            private readonly int horizontalAxisActionId;
            private readonly bool listenHorizontalAxis;
            private readonly int verticalAxisActionId;
            private readonly bool listenVerticalAxis;
            private readonly Action action;
            private readonly float threshold;
            /// <summary>
            /// One filtered stick value per Rewired player, sized to the player list at
            /// construction and indexed in the same order.
            /// </summary>
            private readonly Vector2[] prevValue;
            
            /// <summary>
            /// An empty or null action name leaves that axis unread, so its value stays 0 in every
            /// update.
            /// </summary>
            public AxisInputListener(IList<Rewired.Player> players, JoystickInputModule module, string horizontalAxisActionName, string verticalAxisActionName, Action action, float threshold = 0.1f) {
                
                this.module = module;
                this.players = players;
                if (string.IsNullOrEmpty(verticalAxisActionName) == false) {

                    this.listenVerticalAxis = true;
                    this.verticalAxisActionId = ReInput.mapping.GetActionId(verticalAxisActionName);

                }
                if (string.IsNullOrEmpty(horizontalAxisActionName) == false) {

                    this.listenHorizontalAxis = true;
                    this.horizontalAxisActionId = ReInput.mapping.GetActionId(horizontalAxisActionName);

                }
                this.action = action;
                this.threshold = threshold;
                this.prevValue = new Vector2[players.Count];
                // Subscribing here is what keeps the listener alive and running; the constructed
                // object is not stored anywhere else.
                this.module.onUpdate.AddListener(this.OnInputUpdate);

            }

            /// <summary>
            /// Limits how fast the stick value may move, to 25 units per second. Example with
            /// deltaTime 0.02, previous (0,0) and new (1,0): the speed is 1/0.02 = 50, which is at
            /// least 25, so the stored value moves 25 * 0.02 = 0.5 toward the input and the caller
            /// gets 0.5 instead of 1.
            /// </summary>
            private void FilterValue(int index, ref float hValue, ref float vValue, float deltaTime) {

                var prevValue = this.prevValue[index];
                var deltaHorValue = hValue - prevValue.x;
                var deltaVerValue = vValue - prevValue.y;
                // Squared distance divided by squared time is the squared speed, so it can be
                // compared with 25 squared without taking a square root.
                var sqrDelta = (deltaHorValue * deltaHorValue + deltaVerValue * deltaVerValue) / (deltaTime * deltaTime);
                // Slow enough changes are accepted unchanged and become the new stored value.
                if (sqrDelta < 25d * 25d) {
                    this.prevValue[index] = new Vector2(hValue, vValue);
                    return;
                }
                // Direction of the jump; after normalizing, only its direction matters and the
                // step length is fixed by the speed limit.
                var deltaVector = new Vector2(deltaHorValue, deltaVerValue);
                deltaVector.Normalize();
                var maxValue = deltaVector * 25f * deltaTime;
                // The stored value advances by the capped step, and the capped value is written
                // back through the ref parameters.
                this.prevValue[index] += maxValue;
                prevValue = this.prevValue[index];
                hValue = prevValue.x;
                vValue = prevValue.y;

            }

            /// <summary>
            /// For each player, reads the sticks, rate-filters them, and compares the threshold
            /// state before and after. A change of state marks the joystick as the last source and,
            /// if the battle has a local player for that joystick, sends Down or Up. While the
            /// stick stays past the threshold, an Analog event with the filtered vector is also
            /// sent every frame, including the frame of the Down.
            /// </summary>
            private void OnInputUpdate(float deltaTime) {

                if (this.prevValue == null) return;

                var battle = Battle.current;
                    
                // With no current battle there is no player lookup, so source changes are still
                // recorded but no events are sent.
                var players = battle == null ? null : battle.players;

                for (int i = 0, cnt = this.players.Count; i < cnt; ++i) {
                
                
                    // Get previous value
                    var prevValue = this.prevValue[i];
                    // These are copies taken before filtering, so the previous threshold state is
                    // compared against the new filtered one.
                    var axisValueX = 0f;
                    var axisValueY = 0f;
                    var prevAxisValueX = prevValue.x;
                    var prevAxisValueY = prevValue.y;
                
                    var player = this.players[i];
                    // Maps the Rewired player id to the battle's local player; null when no local
                    // player uses that joystick.
                    Player localPlayer = players == null ? null : players.GetLocalPlayerByJoystickIndex(player.id);

                    {
                        
                        if (this.listenHorizontalAxis == true) axisValueX = player.GetAxis(this.horizontalAxisActionId);
                        if (this.listenVerticalAxis == true) axisValueY = player.GetAxis(this.verticalAxisActionId);
                    }
                
                    // Vertical is passed first, so the stored x component holds the vertical
                    // value; both threshold tests OR the two axes together, so currentUp and
                    // prevUp come out the same either way.
                    this.FilterValue(i, ref axisValueY, ref axisValueX, deltaTime);
                    
                    // A stick counts as held when either axis reaches the threshold in magnitude;
                    // with 0.1, (0.05, -0.12) is held and (0.09, 0.09) is not.
                    var currentUp = Mathf.Abs(axisValueX) >= this.threshold || Mathf.Abs(axisValueY) >= this.threshold;
                    var prevUp = Mathf.Abs(prevAxisValueX) >= this.threshold || Mathf.Abs(prevAxisValueY) >= this.threshold;
                    // Only a change of held state produces Down or Up, so holding the stick does
                    // not repeat Down.
                    if (currentUp != prevUp) {

                        JoystickInputModule.SetLastInputSource(player.id, MW2.Database.Input.InputSource.Joystick);

                        if (localPlayer != null) {
                            
                            // Releasing below the threshold sends Up, and pushing past it sends
                            // Down.
                            var actionType = currentUp == false ? JoystickActionType.Up : JoystickActionType.Down;
                            var data = this.module.GetJoystickEventData(localPlayer, this.action, actionType);
                            data.inputSource = MW2.Database.Input.InputSource.Joystick;
                            battle.GetRoot().OnJoystickKey(data);
                            
                        }
                        
                    }

                    if (currentUp == true) {

                        JoystickInputModule.SetLastInputSource(player.id, MW2.Database.Input.InputSource.Joystick);

                        if (localPlayer != null) {

                            // GetJoystickEventData reuses one object per actor, so this call
                            // resets the instance used for the Down event sent just above.
                            var data = this.module.GetJoystickEventData(localPlayer, this.action, new Vector2(axisValueX, axisValueY));
                            battle.GetRoot().OnJoystickKey(data);

                        }

                    }

                }

            }

        }

        public class OnUpdate : SimpleEvent<float> { }

        /// <summary>
        /// Raised once per frame from Update with Time.deltaTime, whether or not a battle is
        /// running.
        /// </summary>
        public readonly OnUpdate onUpdate = new OnUpdate();

        /// <summary>
        /// One handler per non-system Rewired player, keyed by that player; rebuilt from scratch by
        /// each Initialize_INTERNAL.
        /// </summary>
        private readonly SimpleDictionary<Rewired.Player, InputHandler> inputHandlers = new SimpleDictionary<Rewired.Player, InputHandler>(4);

        /// <summary>
        /// Returns false, so anything that checks support treats this module as unsupported; the
        /// work happens in Update and in Rewired callbacks instead.
        /// </summary>
        public override bool IsModuleSupported() {
            return false;
        }
        
        /// <summary>
        /// Set in Awake; the static Initialize, SetMode, the assign and deassign helpers and
        /// TestModeJoystickChange dereference it.
        /// </summary>
        public static JoystickInputModule instance { get; private set; }
        public static ControllerStateChanged onJoystickConnected = new ControllerStateChanged();
        public static ControllerStateChanged onKeyboardConnected = new ControllerStateChanged();
        public static ControllerStateChanged onJoystickDisconnected = new ControllerStateChanged();
        public static ControllerStateChanged onKeyboardDisconnected = new ControllerStateChanged();
        public static OnLastInputSourceChanged onLastInputSourceChanged = new OnLastInputSourceChanged();
        public static readonly CommonEvent onAnyKeyPressed = new CommonEvent();
        
        /// <summary>
        /// Size of every per-player static array below, so Rewired player ids must stay below 8 or
        /// these lookups throw.
        /// </summary>
        public static readonly int maxJoysticksCount = 8;
        /// <summary>
        /// Indexed by Rewired player id; set by InitRewired, the CheckConnectedDevices overloads,
        /// connection events and source changes.
        /// </summary>
        private static readonly bool[] _isJoystickConnected = Enumerable.Repeat(false, maxJoysticksCount).ToArray();

        /// <summary>
        /// Returns the array itself, so writes through this property change the shared state.
        /// </summary>
        public static bool[] isJoystickConnected { get { return _isJoystickConnected; } }

        private static readonly bool[] _isKeyboardConnected = Enumerable.Repeat(false, maxJoysticksCount).ToArray();

        public static bool[] isKeyboardConnected { get { return _isKeyboardConnected; } }

        /// <summary>
        /// Starts as Full for every slot; only TestModeJoystickChange stores a different value,
        /// because GetJoystickMode always returns Full.
        /// </summary>
        private static readonly JoystickMode[] _joystickModes = Enumerable.Repeat(JoystickMode.Full, maxJoysticksCount).ToArray();
        
        /// <summary>
        /// Replaced in Awake by InitDefaultInputSource, so the KeyboardAndMouse seed only holds
        /// before Awake.
        /// </summary>
        private static MW2.Database.Input.InputSource[] _lastInputSource = Enumerable.Repeat(MW2.Database.Input.InputSource.KeyboardAndMouse, maxJoysticksCount).ToArray();
        
        private static readonly Mode[] modes = Enumerable.Repeat(Mode.Default, maxJoysticksCount).ToArray(); // by default - set all player modes to default
	
        /// <summary>
        /// Chosen in Initialize_INTERNAL as the first converter whose platform flags include
        /// Windows; null if none does.
        /// </summary>
        public JoystickButtonsConverter joystickButtonsConverter { get; private set; }
        /// <summary>
        /// Set by every SetLastInputSource call, even one that changes nothing, so it names the
        /// last player that produced input.
        /// </summary>
        public static int lastPlayerInputIndex { get; private set; }
        
        public static JoystickMode GetJoystickMode(int playerIdx) {

            return _joystickModes[playerIdx];

        }
        /// <summary>
        /// Records a player's current input device and returns true when a change was fully
        /// processed. An unchanged source returns false and raises nothing unless testPrevSource is
        /// false. On a change, onLastInputSourceChanged fires first, and then the connection
        /// callback runs, which returns false when no Rewired player has that id.
        /// </summary>
        public static bool SetLastInputSource(int playerIndex, MW2.Database.Input.InputSource inputSource, ControllerStatusChangedEventArgs obj = null, bool testPrevSource = true) {

            lastPlayerInputIndex = playerIndex;
            var prevInputSource = _lastInputSource[playerIndex];
            // Passing testPrevSource false forces the event and the connection callback even when
            // the source is the same.
            if (testPrevSource == true && prevInputSource == inputSource) {

                return false;

            }
            _lastInputSource[playerIndex] = inputSource;
            // Raised before the Rewired player lookup, so listeners hear about the change even for
            // ids with no Rewired player.
            onLastInputSourceChanged.Invoke(playerIndex, inputSource);
            return EmitJoystickConnectionCallback(playerIndex, prevInputSource, inputSource, obj, testPrevSource);
            
        }

        /// <summary>
        /// A switch to Joystick is treated as a joystick connection: the flag is set, the player's
        /// input is reinitialized and onJoystickConnected fires. A switch from Joystick to anything
        /// else is treated as a disconnection. Other changes, such as None to KeyboardAndMouse,
        /// only return true.
        /// </summary>
        private static bool EmitJoystickConnectionCallback(int playerIndex, MW2.Database.Input.InputSource prevInputSource, MW2.Database.Input.InputSource newInputSource, ControllerStatusChangedEventArgs obj, bool testPrevSource = true) {

            if (testPrevSource == true && prevInputSource == newInputSource) {

                return false;

            }
            // Searches the Rewired player list by id rather than by index, so ids and list
            // positions need not match.
            Rewired.Player player = (from x in ReInput.players.Players
                where x.id == playerIndex
                select x).FirstOrDefault();
            if (player == null) return false;
            
            if (newInputSource == MW2.Database.Input.InputSource.Joystick) {

                isJoystickConnected[playerIndex] = true;
                Manager.instance.ReinitPlayerInput(Manager.GetInputPlayerIndexById(playerIndex), isKeyboardConnected[playerIndex], isJoystickConnected[playerIndex]);
                onJoystickConnected.Invoke(player);

            } else {

                // Only a move away from Joystick counts as a disconnect; KeyboardAndMouse to None,
                // for example, fires nothing.
                if (prevInputSource == MW2.Database.Input.InputSource.Joystick) {

                    isJoystickConnected[playerIndex] = false;
                    Manager.instance.ReinitPlayerInput(Manager.GetInputPlayerIndexById(playerIndex), isKeyboardConnected[playerIndex], isJoystickConnected[playerIndex]);
                    onJoystickDisconnected.Invoke(player);

                }

            }
            return true;
        }

        public static MW2.Database.Input.InputSource GetLastInputSource(int playerIndex)
        {
            return _lastInputSource[playerIndex];
        }

        /// <summary>
        /// Uses player 0's joystick at call time for all eight slots: a connected joystick gives
        /// Joystick everywhere, otherwise KeyboardAndMouse.
        /// </summary>
        public static void InitDefaultInputSource()
        {
            _lastInputSource = Enumerable.Repeat(GetDefaultPlatformSource(), maxJoysticksCount).ToArray();
        }

        public static Mode GetMode(int index) {
            
            return modes[index];
            
        }

        /// <summary>
        /// Stores the mode and pushes it to the handler of the Rewired player with that id, when
        /// one is found. onModeChanged then fires whether or not the mode actually changed.
        /// </summary>
        public static void SetMode(int index, Mode mode)
        {
            modes[index] = mode;
            if (instance != null) {

                // Matches on the Rewired player's id, not on the handler's position in the
                // dictionary.
                var h = (from x in instance.inputHandlers where x.Key.id == index select x).FirstOrDefault().Value;
                if (h != null) {

                    h.activationMode = mode;

                }

            }
            CallModeChanged(index);
        }

        /// <summary>
        /// Reports the stored mode together with the player's last input source through
        /// Manager.onModeChanged.
        /// </summary>
        public static void CallModeChanged(int index)
        {
            var lastInputSource = GetLastInputSource(index);
            Manager.onModeChanged.Invoke(index, GetMode(index), lastInputSource);
        }

        /// <summary>
        /// Needs a MouseInputModule on the same GameObject; GetComponent returns null otherwise and
        /// Restart would throw.
        /// </summary>
        private void RestartInputMouseModule() {
            var msModule = this.gameObject.GetComponent<MouseInputModule>();
            msModule.Restart();
        }

        /// <summary>
        /// The base Awake runs first, then the instance is published and the default input source
        /// is seeded before anything calls Initialize.
        /// </summary>
        protected override void Awake() {
            
            base.Awake();
            JoystickInputModule.instance = this;
            JoystickInputModule.InitDefaultInputSource();

        }

        /// <summary>
        /// Must run after Awake has set instance; it throws a NullReferenceException otherwise.
        /// </summary>
        public static void Initialize() {

            instance.Initialize_INTERNAL();
            
        }
        private void Initialize_INTERNAL() {
            
            // The null filter loads every InputConfig in the database.
            this.inputConfigs = DatabaseManager.GetFiltered<InputConfig>(null);
            
            this.inputHandlers.Clear();

            // Connection flags, last sources, controller event subscriptions and stick listeners
            // are set up before the handlers are created.
            InitRewired();
            var playersAll = ReInput.players.GetPlayers(includeSystemPlayer: false);
            for (int i = 0; i < playersAll.Count; ++i) {
                
                var player = playersAll[i];
                
                var handler = new InputHandler(player, this);
                handler.InitRewired();

                this.inputHandlers[player] = handler;
                
            }

            // GetDefaultPlatformInput always returns Windows, so the converter is picked by the
            // Windows bit, not by the connected controller.
            var platform    = GetDefaultPlatformInput();
            var converters  = DatabaseManager.GetFiltered<JoystickButtonsConverter>(null);
            // Platform is a flag set: any shared bit selects the converter, and the first match in
            // database order wins.
            this.joystickButtonsConverter = converters.FirstOrDefault(x => (x.platform & platform) != 0);
            
        }

        /// <summary>
        /// Rebuilds the connection flags from Rewired's current assignment and records each
        /// player's source. It also hooks controller connect and disconnect, and starts the left
        /// and right stick listeners. Only keyboard slot 0 is ever written here.
        /// </summary>
        private void InitRewired() {
            
            // Only slot 0 gets a keyboard flag; the other slots keep whatever they held.
            isKeyboardConnected[0] = (ReInput.controllers.Keyboard != null);
            for (int i = 0; i < isJoystickConnected.Length; i++) {
                isJoystickConnected[i] = false;
            }
            rewiredPlayers = ReInput.players.GetPlayers(includeSystemPlayer: false);
            for (int i = 0; i < rewiredPlayers.Count; ++i) {
                var rewiredPlayer   = rewiredPlayers[i];
                var isJoystick      = rewiredPlayer.controllers.Joysticks.Count > 0;
                isJoystickConnected[rewiredPlayer.id] = isJoystick;
                var newInputSource  = isJoystick == false ? MW2.Database.Input.InputSource.KeyboardAndMouse : MW2.Database.Input.InputSource.Joystick;
                // May fire events. For example, if Awake chose Joystick because player 0 had a
                // pad, a player 1 without one changes to KeyboardAndMouse, which raises
                // onLastInputSourceChanged and, because the previous source was Joystick,
                // onJoystickDisconnected.
                JoystickInputModule.SetLastInputSource(rewiredPlayer.id, newInputSource);
                // Reset after each SetLastInputSource call, so initialization leaves the last
                // input index at 0 rather than at the final player.
                JoystickInputModule.lastPlayerInputIndex = 0;

                // The mode comes from the first assigned joystick only; players without one keep
                // their stored mode.
                if (isJoystick == true) {
                    var joystick = rewiredPlayer.controllers.Joysticks[0];
                    var joystickMode = GetJoystickMode(joystick);
                    _joystickModes[rewiredPlayer.id] = joystickMode;
                }
            }

            // Pre-disconnect is used so the leaving controller is still assigned and can be found
            // and excluded in OnControllerDisconnected.
            ReInput.ControllerConnectedEvent    += OnControllerConnected;
            ReInput.ControllerPreDisconnectEvent += OnControllerDisconnected;

            // Both listeners use the Rewired action names as given and a 0.1 dead zone.
            new AxisInputListener(this.rewiredPlayers, this, "LeftStickHorizontal", "LeftStickVertical", Action.LeftStick, threshold: 0.1f);
            new AxisInputListener(this.rewiredPlayers, this, "RightStickHorizontal", "RightStickVertical", Action.RightStick, threshold: 0.1f);
            
            AssignTvOS();
        }

        public override void ProcessInput() {
        }
        
        /// <summary>
        /// Stick listeners run on every frame through onUpdate; keyboard polling happens only
        /// during a started battle with listening enabled.
        /// </summary>
        private void Update() {

            this.onUpdate.Invoke(Time.deltaTime);
            
            if (Battle.current == null || Battle.current.status != Battle.Status.Started) return;

            if (isKeyboardListenning == true) {

                for (int i = 0; i < inputHandlers.Count; i++) {

                    inputHandlers.GetValueAt(i).UpdateKeyboard();

                }

            }

        }

        /// <summary>
        /// Pool of event data objects, one per battle player, so joystick events do not allocate
        /// each frame.
        /// </summary>
        private readonly SimpleDictionary<Player, JoystickEventData> joystickEventDatas = new SimpleDictionary<Player, JoystickEventData>(4);

        /// <summary>
        /// Empties the pool, so the next request for any player builds a new data object.
        /// </summary>
        public void ClearJoystickEventData() {
            
            this.joystickEventDatas.Clear();

        }
        /// <summary>
        /// Returns the pooled object for this player, created on first use or when a null entry is
        /// stored. It is reset and has useAction and useMode cleared on every call, so any earlier
        /// result for the same player is overwritten.
        /// </summary>
        public JoystickEventData GetJoystickEventData(Player actor) {
            
            JoystickEventData result;
            if (this.joystickEventDatas.TryGetValue(actor, out result) == false || result == null) {
                
                result = new JoystickEventData(actor, this.eventSystem);
                this.joystickEventDatas[actor] = result;
                
            }
            result.Reset();
            result.useAction = false;
            result.useMode = false;

            return result;

        }

        /// <summary>
        /// Fills the pooled data as a discrete event, such as Down or Up from a stick crossing its
        /// threshold.
        /// </summary>
        public JoystickEventData GetJoystickEventData(Player actor, Action action, JoystickActionType actionType) {

            var result = this.GetJoystickEventData(actor);
            result.action = action;
            result.actionType = actionType;
            return result;

        }

        /// <summary>
        /// Fills the pooled data as an analog event carrying the stick vector in delta.
        /// </summary>
        public JoystickEventData GetJoystickEventData(Player actor, Action action, Vector2 delta) {
            
            var result = this.GetJoystickEventData(actor);
            result.action = action;
            result.actionType = JoystickActionType.Analog;
            result.delta = delta;
            return result;

        }

        /// <summary>
        /// Read-only snapshot of a Rewired player: the joystick ids are copied into a set and the
        /// text is built once, so later reassignment does not change it.
        /// </summary>
        public class PlayerInfo {

            public readonly int id;
            public readonly string name;
            public readonly HashSet<int> joysticks;

            public readonly string stringValue;
            public PlayerInfo(Rewired.Player player, IEnumerable<int> joysticks) {

                this.id = player.id;
                this.name = player.name;
                this.joysticks = new HashSet<int>(joysticks);
                this.stringValue = $"[Player] ID: {this.id}; Name: {this.name}";

            }

            public override string ToString() => this.stringValue;
        }

        /// <summary>
        /// Snapshot of one joystick. The text is built once, but players is stored as given, so a
        /// lazy query passed in is evaluated each time it is enumerated.
        /// </summary>
        public class ControllerInfo {

            public readonly int id;
            public readonly string name;
            public readonly string hardwareName;
            public readonly string stringValue;
            public readonly IEnumerable<int> players;
            public readonly Guid guid;
            public readonly JoystickMode joystickMode;
        
            public ControllerInfo(Joystick joystick, IEnumerable<int> players) {
            
                this.id = joystick.id;
                this.name = joystick.name;
                this.hardwareName = joystick.hardwareName;
                // GetJoysticksInfo passes a deferred query, so this reflects the assignment at
                // enumeration time rather than at construction.
                this.players = players;
                this.guid = joystick.hardwareTypeGuid;
                this.joystickMode = GetJoystickMode(joystick);
                this.stringValue = $"[Joystick] ID: {this.id}; Name: \"{this.name}\"; Mode: \"{this.joystickMode}\"; Hardware Name: \"{this.hardwareName}\"; GUID: {this.guid}";

            }

            public override string ToString() => this.stringValue;

        }

        /// <summary>
        /// Always Windows; used as the keyboard and mouse platform and as the fallback when no
        /// joystick is found.
        /// </summary>
        public static Platform GetDefaultPlatformInput() {

            return Platform.Windows;
            
        }
        
        /// <summary>
        /// GetInputPlatform without arguments looks at player 0. Any connected joystick there gives
        /// a non-Windows platform, which yields Joystick. No joystick, or no Rewired player list,
        /// gives Windows and so KeyboardAndMouse.
        /// </summary>
        public static MW2.Database.Input.InputSource GetDefaultPlatformSource()
        {
            if (JoystickInputModule.GetInputPlatform() != JoystickInputModule.GetDefaultPlatformInput())
                return MW2.Database.Input.InputSource.Joystick;
            else
                return MW2.Database.Input.InputSource.KeyboardAndMouse;
        }
        /// <summary>
        /// Finds the controller family from the player's first connected joystick. With
        /// useLastInputSource set, a player whose last source is not Joystick gets Windows straight
        /// away. An unmatched joystick name falls through to XboxOne, so for example any other pad
        /// gets the Xbox One layout.
        /// </summary>
        public static Platform GetInputPlatform(int playerId = 0, bool useLastInputSource = false)
        {
            if (useLastInputSource == true)
            {

                var lastInputSource = JoystickInputModule.GetLastInputSource(playerId);
                if (lastInputSource != MW2.Database.Input.InputSource.Joystick) return GetDefaultPlatformInput();

            }

            // Without a Rewired player list there is no joystick to inspect, so Windows is
            // returned.
            if (ReInput.players == null) return Platform.Windows;
            var player = ReInput.players.GetPlayer(playerId);
            if (player == null || player.controllers.joystickCount == 0) return GetDefaultPlatformInput();
            
            Joystick joystick = null;
            // Assigned but disconnected joysticks are skipped; if none is connected the Windows
            // default is returned.
            for (int i = 0; i < player.controllers.Joysticks.Count; ++i)
            {
                if (player.controllers.Joysticks[i].isConnected == true)
                {

                    joystick = player.controllers.Joysticks[i];
                    break;

                }
            }
            if (joystick == null) return GetDefaultPlatformInput();
            
            // Lowercased so the match does not depend on how Rewired capitalizes the name.
            var name = joystick.name.ToLower();
            switch (name)
            {
                
                case "sony dualshock 3": return Platform.PS3;
                case "sony dualshock 4": return Platform.PS4;
                case "xbox 360 controller": return Platform.Xbox360;
                case "xbox one controller": return Platform.XboxOne;
                
            }
            return Platform.XboxOne;

        }

        /// <summary>
        /// Returns Full for every joystick, whatever its hardware.
        /// </summary>
        private static JoystickMode GetJoystickMode(Joystick joystick)
        {
            return JoystickMode.Full;
        }
        
        /// <summary>
        /// Builds one ControllerInfo per joystick Rewired knows, with each one's owners given as a
        /// lazy query over players holding at least one joystick. A null controller list returns an
        /// empty list.
        /// </summary>
        public static IEnumerable<ControllerInfo> GetJoysticksInfo() {

            var list = new List<ControllerInfo>();
            var allPlayers = ReInput.players.AllPlayers;
            var playersWithJoysticks = allPlayers.Where(x => true == x.controllers.Joysticks.Any());
            var joysticks = ReInput.controllers.GetControllers(ControllerType.Joystick);
            if (joysticks == null) return list;
            
            var controllers = joysticks.OfType<Joystick>();
            foreach (var controller in controllers) {

                var players = playersWithJoysticks.Where(x => true == x.controllers.Joysticks.Any(c => c.id == controller.id)).Select(x => x.id);
                var item = new ControllerInfo(controller, players);
                list.Add(item);

            }

            return list;
        }

        /// <summary>
        /// Deferred: every enumeration creates new PlayerInfo objects from the current Rewired
        /// state.
        /// </summary>
        public static IEnumerable<PlayerInfo> GetPlayersInfo() {

            var allPlayers = ReInput.players.AllPlayers;
            return allPlayers.Select(x => new PlayerInfo(x, x.controllers.Joysticks.Select(c => c.id)));

        }

        /// <summary>
        /// Moves a joystick to a player and returns false when the player list, the player or the
        /// joystick is missing. When not silent, the previous owner's flag is recomputed without
        /// this joystick, and disconnected then connected events fire. For example, reassigning a
        /// pad to its own owner fires onJoystickDisconnected and then onJoystickConnected for that
        /// same player. Silent mode skips flag updates and events.
        /// </summary>
        public static bool AssignJoystickToPlayer(int joystickId, int playerId, bool silent = false) {

            var allPlayers = ReInput.players;
            if (allPlayers == null) return false;
            
            var player = allPlayers.GetPlayer(playerId);
            if (player == null) return false;
            
            var joystick = ReInput.controllers.GetController(ControllerType.Joystick, joystickId);
            if (joystick == null) return false;
            
            // The previous owner may be the target player itself, in which case that player gets
            // both the disconnect and the connect event.
            var existedPlayer = ReInput.players.AllPlayers.FirstOrDefault(x => x.controllers.ContainsController(joystick) == true);
            if (existedPlayer != null) {
                if (silent == false) {
                    
                    instance.CheckConnectedDevices(existedPlayer, joystick.id);
                    
                }
                player.controllers.RemoveController(joystick);
                if (silent == false) {
                    onJoystickDisconnected.Invoke(existedPlayer);
                }

            }
            
            // removeFromOtherPlayers detaches the joystick from any other owner, so each joystick
            // ends up with one player.
            player.controllers.AddController(joystick, removeFromOtherPlayers: true);
            
            if (silent == false) {
                
                instance.CheckConnectedDevices(player, -1);
                onJoystickConnected.Invoke(player);
                
            }
            
            return true;

        }

        /// <summary>
        /// Recomputes the flag as if the joystick were already gone, detaches it, and fires
        /// onJoystickDisconnected even if the player did not hold that id. Returns true whenever
        /// the player exists.
        /// </summary>
        public static bool DeassignJoystickFromPlayer(int joystickId, int playerId) {

            var player = ReInput.players.GetPlayer(playerId);
            if (player == null) return false;
            
            instance.CheckConnectedDevices(player, joystickId);
            
            player.controllers.RemoveController(ControllerType.Joystick, joystickId);
            onJoystickDisconnected.Invoke(player);
            return true;

        }
        
        #region Deprecated
        
        /// <summary>
        /// Maps the controller that produced the action to a source; keyboard and mouse share one
        /// source, and any other controller type maps to None.
        /// </summary>
        public static MW2.Database.Input.InputSource ExtractControllerType(InputActionEventData data)
        {
            var lastController = data.player.controllers.GetLastActiveController();
            var lastControllerType = lastController.type;
            switch (lastControllerType)
            {
                
                case ControllerType.Joystick: return MW2.Database.Input.InputSource.Joystick;
                case ControllerType.Keyboard:
                case ControllerType.Mouse: return MW2.Database.Input.InputSource.KeyboardAndMouse;
                default: return MW2.Database.Input.InputSource.None; 
                
            }
        }

        /// <summary>
        /// Read by Update; while false, handlers get no keyboard updates even in a started battle.
        /// </summary>
        public static bool isKeyboardListenning { get; private set; } = false;
        public static void ListenKeyboard(bool enabled = true) {
            
            isKeyboardListenning = enabled;
            
        }
        
        #endregion

        private void AssignTvOS() {
        }

        /// <summary>
        /// Sets the player's joystick flag from its assigned joysticks. A non-negative id is left
        /// out of the count, so for example a player holding only joystick 3 is marked disconnected
        /// when 3 is excluded. Callers pass that id before the joystick is actually removed.
        /// </summary>
        private void CheckConnectedDevices(Rewired.Player player, int excludeControllerId = -1) {
            
            if (excludeControllerId < 0) isJoystickConnected[player.id] = player.controllers.joystickCount > 0;
            else isJoystickConnected[player.id] = player.controllers.Joysticks.Count(x => x.id != excludeControllerId) > 0;
            
        }
        /// <summary>
        /// Rebuilds every flag: keyboard slot 0 from Rewired's keyboard, and joystick slots by
        /// position in ReInput.players.Players. The controller named in exclude is left out of the
        /// counts.
        /// </summary>
        private void CheckConnectedDevices(ControllerStatusChangedEventArgs exclude = null) {
            
            isKeyboardConnected[0] = (ReInput.controllers.Keyboard != null);
            for (int i = 0; i < isJoystickConnected.Length; i++) {
                isJoystickConnected[i] = false;
            }

            var players = ReInput.players.Players;
            for (int i = 0; i < players.Count; ++i) {
                
                if (exclude == null) isJoystickConnected[i] = players[i].controllers.joystickCount > 0;
                else isJoystickConnected[i] = players[i].controllers.Joysticks.Count(x => x.id != exclude.controllerId) > 0;

            }
            
        }

        /// <summary>
        /// Derives each slot's source from its two connection flags: joystick only gives Joystick,
        /// keyboard only gives KeyboardAndMouse, neither gives KeyboardAndMouse, and both leave the
        /// source as it is. This class only sets keyboard slot 0, so slots 1 to 7 follow their
        /// joystick flag alone. All eight slots are visited, and ids without a Rewired player still
        /// raise onLastInputSourceChanged on a change.
        /// </summary>
        private static void UpdateLastInputSource() {
            
            for (int i = 0; i < isKeyboardConnected.Length; i++) {

                if (isKeyboardConnected[i] != isJoystickConnected[i]) {
                    
                    JoystickInputModule.SetLastInputSource(i, isKeyboardConnected[i] == false ? MW2.Database.Input.InputSource.Joystick : MW2.Database.Input.InputSource.KeyboardAndMouse);

                } else {

                    if (isJoystickConnected[i] != isKeyboardConnected[i]) {

                        JoystickInputModule.SetLastInputSource(i, isJoystickConnected[i] == false ? MW2.Database.Input.InputSource.KeyboardAndMouse : MW2.Database.Input.InputSource.Joystick);

                    } else if (isJoystickConnected[i] == false) {

                        // Reached when both flags are false, for example player 2 with no pad and
                        // no keyboard.
                        JoystickInputModule.SetLastInputSource(i, MW2.Database.Input.InputSource.KeyboardAndMouse);

                    }

                }

            }

        }

        /// <summary>
        /// Returns the first player whose controllers include one with the same id as the event's
        /// controller, or null when no player holds it.
        /// </summary>
        private static Rewired.Player GetRewiredPlayerByControllerArgs(ControllerStatusChangedEventArgs obj) {

            var _controller = ReInput.controllers.GetController(obj.controllerType, obj.controllerId);
            
            var players = ReInput.players.Players;
            for (int i = 0; i < players.Count; i++) {

                var player = players[i];
                if (player.controllers.Controllers.Any(x => x.id == _controller.id) == true) {

                    return player;

                }

            }

            return null;

        }

        /// <summary>
        /// Returns the first config whose joystick modes and platforms both share a bit with this
        /// player's. For example, a Full player (1) on PS4 matches a config flagged Full|Half (3)
        /// that lists PS4. Returns null before configs load or for a negative id, and
        /// defaultInputConfig when nothing matches.
        /// </summary>
        public InputConfig GetInputConfigByPlayerId(int playerId)
        {

            if (this.inputConfigs == null) return null;
            if (playerId < 0) return null;
            var joystickMode = _joystickModes[playerId];
            // Uses the connected joystick's platform regardless of the player's last input source.
            var platform = GetInputPlatform(playerId, false);
            for (int i = 0; i < this.inputConfigs.Length; i++) {

                var item = this.inputConfigs[i];
                if (((byte)item.joystickModes & (byte)joystickMode) != 0) {

                    if ((item.platforms & platform) != 0) return item;

                }

            }

            return this.defaultInputConfig;

        }

        /// <summary>
        /// Maps the player's stored mode to the namespace-level JoystickMode used by Manager: Half
        /// gives Mode2; Full, Dual, None and negative ids give Mode1.
        /// </summary>
        public static MW2.Gameplay.Modules.Input.JoystickMode GetJoystickModeByPlayerId(int playerId) {

            if (playerId < 0) return MW2.Gameplay.Modules.Input.JoystickMode.Mode1;

            var joystickMode = _joystickModes[playerId];
            
            switch (joystickMode) {
                
                case JoystickMode.Half:
                    return MW2.Gameplay.Modules.Input.JoystickMode.Mode2;
                
            }

            return MW2.Gameplay.Modules.Input.JoystickMode.Mode1;

        }

        /// <summary>
        /// Applies a mode to player 0 only and refreshes its input the way a fresh connection
        /// would.
        /// </summary>
        public static void TestModeJoystickChange(JoystickMode mode) {
            
            _joystickModes[0] = mode;
            // GetAt(0) is the first handler added, which belongs to the first non-system player
            // Rewired returned during initialization.
            instance.inputHandlers.GetAt(0).Value.ReinitConfigs();
            // testPrevSource false forces the Joystick connect path, with its ReinitPlayerInput
            // and onJoystickConnected, even when the source is already Joystick.
            JoystickInputModule.SetLastInputSource(0, MW2.Database.Input.InputSource.Joystick, testPrevSource: false);
            JoystickInputModule.SetMode(0, MW2.Database.Input.Mode.Default);
            
        }

        /// <summary>
        /// Handles a newly connected controller for the Rewired player that owns it, ignoring
        /// controllers no player holds. The flag is set, the controller is reassigned to the same
        /// player (which fires disconnect and connect events) and the player's input is
        /// reinitialized. Then every slot's source is rederived from the flags, and a type-specific
        /// step follows.
        /// </summary>
        private void OnControllerConnected(ControllerStatusChangedEventArgs obj) {

            // GetJoysticksInfo is built here only to log how many joysticks exist.
            Debug.Log("OnControllerConnected: controllers cuont = " + GetJoysticksInfo().Count());
            
            var player = GetRewiredPlayerByControllerArgs(obj);
            if (player == null) return;
            
            isJoystickConnected[player.id] = true;

            // Reassigns the controller to the player that already holds it, which reruns the flag
            // checks and the connection events.
            AssignJoystickToPlayer(obj.controllerId, player.id);
            Manager.instance.ReinitPlayerInput(Manager.GetInputPlayerIndexById(player.id), isKeyboardConnected[player.id], isJoystickConnected[player.id]);

            // Runs over all eight slots, not just this player's.
            UpdateLastInputSource();

            switch (obj.controllerType) {

                case ControllerType.Joystick: {

                    var joystick = ReInput.controllers.GetController<Joystick>(obj.controllerId);
                    var joystickMode = GetJoystickMode(joystick);
                    _joystickModes[player.id] = joystickMode;

                    // Requires this player to have a handler from Initialize_INTERNAL.
                    this.inputHandlers[player].ReinitConfigs();
                    JoystickInputModule.SetMode(player.id, Mode.Default);
                    // Marks player 0's source as Joystick, whichever player the controller belongs
                    // to.
                    JoystickInputModule.SetLastInputSource(0, MW2.Database.Input.InputSource.Joystick);
                        
                } break;

                case ControllerType.Keyboard:
                    
                    // The event args are passed along to SetLastInputSource with the source
                    // change.
                    JoystickInputModule.SetLastInputSource(player.id, MW2.Database.Input.InputSource.KeyboardAndMouse, obj);
                    break;
                
            }

        }

        /// <summary>
        /// Runs before Rewired removes the controller, so the owner can still be found and the
        /// leaving controller is excluded when counting. The mode is reset to Default for every
        /// controller type before the type-specific event fires.
        /// </summary>
        private void OnControllerDisconnected(ControllerStatusChangedEventArgs obj) {

            var player = GetRewiredPlayerByControllerArgs(obj);
            if (player == null) return;
            
            // Excludes the leaving controller by id, because it is still assigned at this point.
            this.CheckConnectedDevices(player, obj.controllerId);

            Manager.instance.ReinitPlayerInput(Manager.GetInputPlayerIndexById(player.id), isKeyboardConnected[player.id], isJoystickConnected[player.id]);

            UpdateLastInputSource();

            JoystickInputModule.SetMode(player.id, Mode.Default);
            
            switch (obj.controllerType) {
            
                case ControllerType.Joystick: {

                    onJoystickDisconnected.Invoke(player);

                } break;
                
                case ControllerType.Keyboard: {

                    onKeyboardDisconnected.Invoke(player);

                } break;
                
            } 

        }

        /// <summary>
        /// Multicast of all delegates added through AddInputEventDelegate, kept so they can be
        /// registered again on the Rewired players.
        /// </summary>
        private static Action<InputActionEventData> evenDelegateList;

        /// <summary>
        /// Registers the combined delegate for button presses on every player; does nothing when no
        /// delegate has been added.
        /// </summary>
        private static void RefreshEventRegistration() {

            if (JoystickInputModule.evenDelegateList == null) return;
            
            var players = ReInput.players;
            for (int i = 0; i < players.playerCount; ++i) {

                var p = ReInput.players.GetPlayer(i);
                if (p == null) continue;
                
                p.AddInputEventDelegate(JoystickInputModule.evenDelegateList, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);

            }
            
        }

        /// <summary>
        /// Adds the delegate to the combined list and registers it for button presses on players
        /// that exist now; players added later are covered only by RefreshEventRegistration.
        /// </summary>
        public static void AddInputEventDelegate(Action<InputActionEventData> eventDelegate) {
            
            JoystickInputModule.evenDelegateList += eventDelegate;
            
            var players = ReInput.players;
            for (int i = 0; i < players.playerCount; ++i) {

                var p = ReInput.players.GetPlayer(i);
                if (p == null) continue;
                
                p.AddInputEventDelegate(eventDelegate, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);

            }
            
        }

        /// <summary>
        /// Takes the delegate out of the combined list and unregisters it from every current
        /// player.
        /// </summary>
        public static void RemoveInputEventDelegate(Action<InputActionEventData> eventDelegate) {

            if (JoystickInputModule.evenDelegateList != null) {

                JoystickInputModule.evenDelegateList -= eventDelegate;

            }

            var players = ReInput.players;
            for (int i = 0; i < players.playerCount; ++i) {

                var p = ReInput.players.GetPlayer(i);
                if (p == null) continue;

                p.RemoveInputEventDelegate(eventDelegate);

            }

        }

        /// <summary>
        /// Holds the button from the most recently parsed action in InitInputForPlayer; it is the
        /// enum default until then.
        /// </summary>
        private static JoystickButton lastJoystickButton;

        public static JoystickButton GetLastJoystickButton() {
            
            return JoystickInputModule.lastJoystickButton;
            
        }

        /// <summary>
        /// Registers one closure on the player's Rewired player for presses, releases, active axes
        /// and inactive axes. It turns action names into joystick buttons and then into game input
        /// keys. Nothing keeps a reference to the closure, so it cannot be removed later through
        /// RemoveInputEventDelegate.
        /// </summary>
        public void InitInputForPlayer(PlayerInput playerInput) {

            var playerIndex = playerInput.playerIndex;
            var p = ReInput.players.GetPlayer(playerIndex);
            if (p == null) return;

            Action<InputActionEventData> onInput = (data) => {

                // Releases and inactive axes count as the negative direction; presses and active
                // axes count as the positive one.
                var reverseKey = data.eventType == InputActionEventType.ButtonJustReleased || data.eventType == InputActionEventType.AxisInactive;
                // True only for a button press. A release and an axis event leave it false.
                var justPressed = data.eventType == InputActionEventType.ButtonJustPressed;
                if (justPressed == true) {

                    onAnyKeyPressed.Invoke();
                    
                }

                // onAnyKeyPressed has already fired by now, so a press whose action name is not a
                // JoystickButton still counts as any key.
                JoystickButton joystickButton;
                try {
                    // The parse ignores case; a name that is not a JoystickButton throws
                    // ArgumentException and the event is dropped.
                    joystickButton = (JoystickButton)Enum.Parse(typeof(JoystickButton), data.actionName, true);
                } catch (ArgumentException) {
                    return;
                }

                // Convert virtual joystick button to virtual input key
                Vector2 dir;
                // Manager needs the player's mode because the same button can map to different
                // keys in Mode1 and Mode2.
                var joystickMode = GetJoystickModeByPlayerId(playerIndex);
                var inputKey = Manager.ConvertJoystickInputToInputKey(joystickButton, joystickMode, out dir);
                // Right-stick keys keep their key and only get a direction from the event type.
                if (inputKey == Manager.InputKey.RightMoveHorizontal) {

                    dir = reverseKey == true ? Vector2.left : Vector2.right;

                } else if (inputKey == Manager.InputKey.RightMoveVertical) {

                    dir = reverseKey == true ? Vector2.down : Vector2.up;

                }

                // Move axes become discrete direction keys. For example, MoveVertical with
                // ButtonJustReleased gives Down with direction (0,-1) and pressed false, while
                // AxisActive gives Up with pressed false.
                if (inputKey == Manager.InputKey.MoveHorizontal) {
                    if (reverseKey == true) {
                        
                        inputKey = Manager.InputKey.Left;
                        dir = Vector2.left;
                        
                    } else {

                        inputKey = Manager.InputKey.Right;
                        dir = Vector2.right;

                    }
                } else if (inputKey == Manager.InputKey.MoveVertical) {
                    if (reverseKey == true) {

                        inputKey = Manager.InputKey.Down;
                        dir = Vector2.down;

                    } else {
                        
                        inputKey = Manager.InputKey.Up;
                        dir = Vector2.up;

                    }
                }

                // Records the final key and direction after the remapping above.
                this.lastInputInfo.direction = dir;
                this.lastInputInfo.inputKey = inputKey;
                this.lastInputInfo.joystickButton = joystickButton;
                this.lastInputInfo.playerIndex = playerIndex;
                this.lastInputInfo.pressed = justPressed;
                
                // Every parsed action marks the player's source as Joystick, whichever device
                // produced it.
                JoystickInputModule.SetLastInputSource(playerIndex, MW2.Database.Input.InputSource.Joystick);

                JoystickInputModule.lastJoystickButton = joystickButton;
                playerInput.OnJoystickInput(inputKey, justPressed, dir);

            };
            // The same closure is registered once per event type, so each Rewired event calls it
            // exactly once.
            p.AddInputEventDelegate(onInput, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);
            p.AddInputEventDelegate(onInput, UpdateLoopType.Update, InputActionEventType.AxisActive);
            p.AddInputEventDelegate(onInput, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased);
            p.AddInputEventDelegate(onInput, UpdateLoopType.Update, InputActionEventType.AxisInactive);

        }

    }

}
