// Stand-in for the Rewired input plug-in: a player with its controllers, action values and input event delegates; RaiseAction plays an action as if a controller sent it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired {

    public enum UpdateLoopType {
        Update = 0,
    }

    public enum InputActionEventType {
        Update = 0,
        ButtonPressed = 1,
        ButtonJustPressed = 2,
        ButtonJustReleased = 3,
        ButtonDoublePressed = 4,
        ButtonJustDoublePressed = 5,
        AxisActive = 6,
        AxisInactive = 7,
    }

    public struct InputActionEventData {

        public Player player;
        public int actionId;
        public string actionName;
        public InputActionEventType eventType;
        internal float axis;
        internal float axisDelta;

        public int playerId => this.player.id;

        public float GetAxis() => this.axis;

        public float GetAxisDelta() => this.axisDelta;

    }

    public class Player {

        private struct Listener {
            public Action<InputActionEventData> callback;
            public UpdateLoopType updateLoop;
            public InputActionEventType eventType;
            public int actionId;
        }

        public readonly int id;
        public readonly string name;
        public readonly ControllerHelper controllers;

        private readonly List<Listener> listeners = new List<Listener>();
        private readonly Dictionary<int, float> axes = new Dictionary<int, float>();

        internal Player(int id, string name) {
            this.id = id;
            this.name = name;
            this.controllers = new ControllerHelper(this);
        }

        /// <summary>
        /// Gives the value last set by RaiseAction, or 0 for an action never raised; Rewired works
        /// the value out each frame from the player's controllers.
        /// </summary>
        public float GetAxis(int actionId) => this.axes.TryGetValue(actionId, out var value) ? value : 0f;

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType) {
            this.AddInputEventDelegate(callback, updateLoop, eventType, -1);
        }

        /// <summary>Only for the action actionId.</summary>
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, int actionId) {
            if (callback == null) return;
            this.listeners.Add(new Listener { callback = callback, updateLoop = updateLoop, eventType = eventType, actionId = actionId });
        }

        /// <summary>Removes every registration of callback.</summary>
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback) {
            this.listeners.RemoveAll(x => x.callback == callback);
        }

        /// <summary>
        /// Plays the action as if a controller of this player sent it: the action's axis takes value, then every
        /// delegate registered for eventType (for any action, or for this one) is called.
        /// </summary>
        public void RaiseAction(string actionName, InputActionEventType eventType, float value = 0f) {
            var actionId = ReInput.mapping.GetActionId(actionName);
            var previous = this.GetAxis(actionId);
            this.axes[actionId] = value;
            var data = new InputActionEventData {
                player = this,
                actionId = actionId,
                actionName = actionName,
                eventType = eventType,
                axis = value,
                axisDelta = value - previous,
            };
            // Delegates run only when RaiseAction is called, once per call, and the update loop
            // they registered with is ignored; Rewired instead fires Update and ButtonPressed
            // events every frame while they hold.
            foreach (var listener in this.listeners.ToArray()) {
                if (listener.eventType != eventType || (listener.actionId >= 0 && listener.actionId != actionId)) continue;
                listener.callback.Invoke(data);
            }
        }

        public sealed class ControllerHelper {

            private readonly Player player;
            private readonly List<Controller> list = new List<Controller>();

            internal ControllerHelper(Player player) {
                this.player = player;
            }

            public IEnumerable<Controller> Controllers => this.list;

            public IList<Joystick> Joysticks => this.list.OfType<Joystick>().ToList();

            public int joystickCount => this.list.Count(x => x is Joystick);

            public bool hasMouse => this.Mouse != null;

            public Mouse Mouse => this.list.OfType<Mouse>().FirstOrDefault();

            public bool ContainsController(Controller controller) => controller != null && this.list.Contains(controller);

            public void AddController(Controller controller, bool removeFromOtherPlayers) {
                if (controller == null) return;
                if (removeFromOtherPlayers == true) {
                    foreach (var other in ReInput.players.AllPlayers) {
                        if (other != this.player) other.controllers.RemoveController(controller);
                    }
                }
                if (this.list.Contains(controller) == false) this.list.Add(controller);
            }

            public void RemoveController(Controller controller) => this.list.Remove(controller);

            public void RemoveController(ControllerType type, int controllerId) {
                this.list.RemoveAll(x => x.type == type && x.id == controllerId);
            }

            /// <summary>This player's first controller (this machine sends no input of its own), or null.</summary>
            public Controller GetLastActiveController() => this.list.FirstOrDefault();

        }

    }

}
