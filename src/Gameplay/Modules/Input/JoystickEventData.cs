/*
 * Pointer event data that also carries joystick details: the acting player, action type, input
 * source, and an optional action and mode.
 */
using MW2.Database;
using MW2.Database.Input;
using UnityEngine.EventSystems;

namespace MW2.Gameplay.Modules.Input
{
    public class JoystickEventData : PointerEventData
    {
        /// <summary>
        /// Setting action or mode also sets its use flag, so handlers can tell an assigned value
        /// from a default one.
        /// </summary>
        private Action _action;
        public bool    useAction;

        private Mode _mode;
        public bool  useMode;

        public readonly Player actor;

        public JoystickEventData(Player actor, EventSystem eventSystem) : base(eventSystem)
        {
            this.actor = actor;
        }

        public Action action
        {
            get { return _action; }
            set
            {
                _action   = value;
                useAction = true;
            }
        }

        public Mode mode
        {
            get { return _mode; }
            set
            {
                _mode   = value;
                useMode = true;
            }
        }

        public JoystickActionType actionType;

        public InputSource        inputSource;
    }
}
