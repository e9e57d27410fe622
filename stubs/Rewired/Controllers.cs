// Stand-in for the Rewired input plug-in: controller types. This machine has a keyboard and a mouse (read through UnityEngine.Input);
// joysticks are plugged in and unplugged by ReInput.controllers (PlugJoystick, UnplugJoystick).
using System;
using UnityEngine;

namespace Rewired {

    public enum ControllerType {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
    }

    public abstract class Controller {

        public readonly int id;
        public readonly string name;
        public readonly string hardwareName;
        public readonly ControllerType type;
        public bool isConnected => true;

        protected Controller(int id, string name, ControllerType type) {
            this.id = id;
            this.name = name;
            this.hardwareName = name;
            this.type = type;
        }

    }

    public sealed class Keyboard : Controller {
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }
    }

    public sealed class Mouse : Controller {

        internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { }

        public Vector2 screenPosition => Input.mousePosition;

        public bool GetButton(int button) => Input.GetMouseButton(button);

    }

    /// <summary>A plain pad: its buttons play the actions of the same names (JoystickButton names) for the player holding it.</summary>
    public sealed class Joystick : Controller {

        public Guid hardwareTypeGuid { get; }

        internal Joystick(int id) : base(id, "Joystick", ControllerType.Joystick) { }

    }

    public class ControllerStatusChangedEventArgs : EventArgs {

        public int controllerId { get; }

        public ControllerType controllerType { get; }

        internal ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType) {
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

    }

}
