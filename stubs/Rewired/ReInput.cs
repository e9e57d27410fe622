// Stand-in for the Rewired input plug-in: players 0..3 and the system player; the keyboard and the mouse belong to player 0; joysticks
// are plugged in for a player and unplugged (controllers.PlugJoystick, UnplugJoystick); the mouse wheel and buttons play the wheel and
// click actions, a joystick's buttons are played by its player's RaiseAction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired {

    public static class ReInput {

        public const int SYSTEM_PLAYER_ID = 9999999;

        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly MappingHelper mapping = new MappingHelper();

        /// <summary>A joystick was plugged in (already held by its player).</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        /// <summary>A joystick is being unplugged (still held by its player).</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

        static ReInput() {
            var first = players.GetPlayer(0);
            first.controllers.AddController(controllers.Keyboard, false);
            first.controllers.AddController(controllers.Mouse, false);
            UnityEngine.Object.DontDestroyOnLoad(new UnityEngine.GameObject("Rewired", typeof(MouseActions)));
        }

        /// <summary>
        /// Each frame, the mouse of the engine's Input plays the actions their players' maps give it: the wheel "MouseWheel"
        /// (active while it turns), button 0 "LeftClick", button 1 "RightClick" (pressed, pressed again within DoublePressTime
        /// as a double press, released).
        /// </summary>
        internal sealed class MouseActions : UnityEngine.MonoBehaviour {

            private const float DoublePressTime = 0.3f;
            private static readonly string[] actions = { "LeftClick", "RightClick" };
            private readonly float[] lastPress = { float.MinValue, float.MinValue };

            private void Update() {
                var scroll = UnityEngine.Input.mouseScrollDelta.y;
                if (scroll != 0f) {
                    foreach (var player in players.AllPlayers) {
                        if (player.controllers.hasMouse == true) player.RaiseAction("MouseWheel", InputActionEventType.AxisActive, scroll);
                    }
                }
                for (int button = 0; button < actions.Length; ++button) {
                    var pressed = UnityEngine.Input.GetMouseButtonDown(button);
                    var released = UnityEngine.Input.GetMouseButtonUp(button);
                    if (pressed == false && released == false) continue;
                    var now = UnityEngine.Time.realtimeSinceStartup;
                    foreach (var player in players.AllPlayers) {
                        if (player.controllers.hasMouse == false) continue;
                        if (pressed == true) {
                            player.RaiseAction(actions[button], InputActionEventType.ButtonPressed, 1f);
                            if (now - this.lastPress[button] <= DoublePressTime) player.RaiseAction(actions[button], InputActionEventType.ButtonDoublePressed, 1f);
                        } else {
                            player.RaiseAction(actions[button], InputActionEventType.ButtonJustReleased, 0f);
                        }
                    }
                    if (pressed == true) this.lastPress[button] = now;
                }
            }

        }

        public sealed class PlayerHelper {

            private readonly List<Player> all;
            private readonly List<Player> withoutSystem;

            internal PlayerHelper() {
                this.withoutSystem = Enumerable.Range(0, 4).Select(i => new Player(i, "Player" + i)).ToList();
                this.all = new List<Player>(this.withoutSystem) { new Player(SYSTEM_PLAYER_ID, "System") };
            }

            /// <summary>Players without the system player.</summary>
            public IList<Player> Players => this.withoutSystem;

            public IList<Player> AllPlayers => this.all;

            public int playerCount => this.withoutSystem.Count;

            public IList<Player> GetPlayers(bool includeSystemPlayer) => includeSystemPlayer == true ? this.all : this.withoutSystem;

            /// <summary>By id; null for an unknown id.</summary>
            public Player GetPlayer(int playerId) => this.all.FirstOrDefault(x => x.id == playerId);

        }

        public sealed class ControllerHelper {

            public readonly Keyboard Keyboard = new Keyboard();
            public readonly Mouse Mouse = new Mouse();
            private readonly List<Joystick> joysticks = new List<Joystick>();

            private IEnumerable<Controller> All => new Controller[] { this.Keyboard, this.Mouse }.Concat(this.joysticks);

            /// <summary>
            /// A joystick plugged in for the player (ids from 1: the keyboard and the mouse hold 0): it joins the machine's
            /// controllers and that player's, then ControllerConnectedEvent is raised. Null for an unknown player.
            /// </summary>
            public Joystick PlugJoystick(int playerId) {
                var player = players.GetPlayer(playerId);
                if (player == null) return null;
                var joystick = new Joystick(this.All.Max(x => x.id) + 1);
                this.joysticks.Add(joystick);
                player.controllers.AddController(joystick, true);
                ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.id, ControllerType.Joystick));
                return joystick;
            }

            /// <summary>
            /// The player's joysticks unplugged: for each, ControllerPreDisconnectEvent while the player still holds it, then it
            /// leaves the player's and the machine's controllers. False when the player holds none.
            /// </summary>
            public bool UnplugJoystick(int playerId) {
                var player = players.GetPlayer(playerId);
                if (player == null || player.controllers.joystickCount == 0) return false;
                foreach (var joystick in player.controllers.Joysticks) {
                    ControllerPreDisconnectEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick.id, ControllerType.Joystick));
                    player.controllers.RemoveController(joystick);
                    this.joysticks.Remove(joystick);
                }
                return true;
            }

            public Controller[] GetControllers(ControllerType type) => this.All.Where(x => x.type == type).ToArray();

            public Controller GetController(ControllerType type, int controllerId) => this.All.FirstOrDefault(x => x.type == type && x.id == controllerId);

            public T GetController<T>(int controllerId) where T : Controller => this.All.OfType<T>().FirstOrDefault(x => x.id == controllerId);

        }

        /// <summary>Action ids by name; a name gets the next id the first time it is asked for.</summary>
        public sealed class MappingHelper {

            private readonly List<string> actions = new List<string>();

            public int GetActionId(string actionName) {
                var index = this.actions.IndexOf(actionName);
                if (index >= 0) return index;
                this.actions.Add(actionName);
                return this.actions.Count - 1;
            }

        }

    }

}
