// Stand-in for the Rewired input plug-in: controller types. This machine has a keyboard and a mouse (read through UnityEngine.Input) and no joysticks.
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
        public bool isConnected { get; internal set; } = true;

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

    public sealed class Joystick : Controller {

        public readonly Guid hardwareTypeGuid;

        public Joystick(int id, string name, Guid hardwareTypeGuid) : base(id, name, ControllerType.Joystick) {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

    }

    public class ControllerStatusChangedEventArgs : EventArgs {

        public readonly int controllerId;
        public readonly ControllerType controllerType;

        public ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType) {
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

    }

}
