/*
 * Input contracts: a joystick key handler routed through Unity's event system, pointer callbacks
 * that receive the acting Player, and enums for joystick actions, buttons and modes.
 */
using UnityEngine.EventSystems;

namespace MW2.Gameplay.Modules.Input {

    /// <summary>
    /// Extending IEventSystemHandler makes this interface usable as the handler type in
    /// ExecuteEvents.Execute&lt;IJoystickKey&gt;.
    /// </summary>
    public interface IJoystickKey : IEventSystemHandler {

        void OnJoystickKey(JoystickEventData eventData);

    }

    public interface IPointerClick {

        void OnPointerClick(Player actor);

    }

    public interface IPointerDoubleClick {

        void OnPointerDoubleClick(Player actor);

    }

    /// <summary>
    /// Down and up carry the InputButton involved; click, double-click and reset receive only the
    /// actor.
    /// </summary>
    public interface IPointerDown {

        void OnPointerDown(Player actor, PointerEventData.InputButton button);

    }

    public interface IPointerReset {

        void OnPointerReset(Player actor);

    }

    public interface IPointerUp {

        void OnPointerUp(Player actor, PointerEventData.InputButton button);

    }

    public enum JoystickActionType : byte {

        Down = 0,
        DoublePress = 1,
        Up = 2,
        Analog = 3

    }

    /// <summary>
    /// Buttons are 0 to 14, None is 15, the stick axes 16 to 19 and L3 and R3 20 and 21, so None
    /// sits in the middle and range checks on buttons or axes must step around it.
    /// </summary>
    public enum JoystickButton {

        DPadUp = 0,
        DPadRight = 1,
        DPadDown = 2,
        DPadLeft = 3,
        BottomRow1 = 4,
        BottomRow2 = 5,
        TopRow1 = 6,
        TopRow2 = 7,
        R1 = 8,
        R2 = 9,
        L1 = 10,
        L2 = 11,
        System1 = 12,
        System2 = 13,
        Logo = 14,
        None = 15,
        LeftStickHorizontal = 16,
        LeftStickVertical = 17,
        RightStickHorizontal = 18,
        RightStickVertical = 19,
        R3 = 20,
        L3 = 21

    }

    /// <summary>
    /// All is 3, which is Mode1 | Mode2.
    /// </summary>
    [System.Flags]
    public enum JoystickMode {

        Mode1 = 1,
        Mode2 = 2,
        All = 3

    }

}
