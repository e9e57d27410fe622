/*
 * Polls Unity touches each frame and forwards them to the battle's input as down, drag and up
 * events for the first local player. Finger ids of MAX_FINGERS_COUNT or more are ignored.
 * OnTouchEmulator maps mouse buttons and keys to the same three finger events.
 */
using MW2.Database;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.Gameplay.Modules.Input {
    using Input = UnityEngine.Input;

    public class TouchInputModule : AdvancedWindowSystemInputModule {
        /// <summary>
        /// Sizes every per-finger array in TouchHandler, and any id at or above it is dropped.
        /// </summary>
        public const int MAX_FINGERS_COUNT = 3;

        private bool isMouseDown;
        private Vector3 mouseDownPosition;
        public TouchInputModule() {
        }

        public override bool IsModuleSupported() {
            return false;
        }

        public override void Process() {
          
        }

        public override void ProcessInput() {
            ProcessTouch();
        }

        private void ProcessTouch() {
            if(Input.touchCount > 0) {
                // Any touch marks player slot 0's last input as touch, even before a battle has
                // started.
                JoystickInputModule.SetLastInputSource(0, MW2.Database.Input.InputSource.Touch);
            }

            var battle = Battle.current;
            if(battle == null || battle.status != Battle.Status.Started || battle.input == null ||
                battle.players.localPlayers == null || battle.players.localPlayers.Length == 0) {
                return;
            }

            // Every touch goes to the first local player.
            var owner = battle.players.localPlayers[0];

            for(int i = 0; i < Input.touchCount; i++) {
                var touch = Input.GetTouch(i);
                var fingerId = touch.fingerId;
                if(fingerId >= MAX_FINGERS_COUNT) {
                    continue;
                }

                switch(touch.phase) {
                    case TouchPhase.Began:
                        battle.input.OnTouchDown(owner, touch.position, fingerId);
                        break;

                    // A finger that has not moved sends nothing, so drag events fire only on
                    // movement.
                    case TouchPhase.Stationary:
                        break;

                    case TouchPhase.Moved:
                        battle.input.OnTouchDrag(owner, touch.position, fingerId);
                        break;

                    // A cancelled touch is handled as a release, so the finger's down flag is
                    // cleared.
                    case TouchPhase.Canceled:
                    case TouchPhase.Ended:
                        battle.input.OnTouchUp(owner, touch.position, fingerId);
                        break;
                    default:
                        break;
                }
            }
        }

        private void OnTouchEmulator() {
            var battle = Battle.current;
            if(battle == null || battle.input == null) {
                return;
            }

            var mousePosition = Input.mousePosition;
            var owner = battle.players.localPlayers[0];

            // Left button or [ acts as finger 0, right button or ] as finger 1, and the middle
            // button as finger 2; Backspace presses all three at once and Backslash releases all
            // three.
            if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.LeftBracket)) {
                isMouseDown = true;
                mouseDownPosition = mousePosition;
                battle.input.OnTouchDown(owner, mousePosition, 0);
            } else if(Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.LeftBracket)) {
                isMouseDown = false;
                battle.input.OnTouchUp(owner, mousePosition, 0);
            } else if(Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.RightBracket)) {
                battle.input.OnTouchDown(owner, mousePosition, 1);
            } else if(Input.GetMouseButtonUp(1) || Input.GetKeyUp(KeyCode.RightBracket)) {
                battle.input.OnTouchUp(owner, mousePosition, 1);
            } else if(Input.GetMouseButtonDown(2)) {
                battle.input.OnTouchDown(owner, mousePosition, 2);
            } else if(Input.GetKeyDown(KeyCode.Backspace)) {
                battle.input.OnTouchDown(owner, mousePosition, 0);
                battle.input.OnTouchDown(owner, mousePosition, 1);
                battle.input.OnTouchDown(owner, mousePosition, 2);
            }

            if(Input.GetKeyDown(KeyCode.Backslash)) {
                battle.input.OnTouchUp(owner, mousePosition, 0);
                battle.input.OnTouchUp(owner, mousePosition, 1);
                battle.input.OnTouchUp(owner, mousePosition, 2);
            }

            if(Input.GetMouseButtonUp(2)) {
                battle.input.OnTouchUp(owner, mousePosition, 2);
            } else if(Input.GetKey(KeyCode.LeftBracket) || Input.GetKey(KeyCode.RightBracket)) {
            } else {
                var isDown = Input.GetMouseButton(0);
                // A change in the held left button since the last frame sends a finger-0 down or
                // up.
                if(isDown != isMouseDown) {
                    if(isDown) {

                        mouseDownPosition = mousePosition;
                        battle.input.OnTouchDown(owner, mousePosition, 0);
                    } else {
                        battle.input.OnTouchUp(owner, mousePosition, 0);
                    }
                } else if(isDown) {
                    // A drag is sent only after the pointer moves about 3.2 px from the press: a 3
                    // px move gives 9 and is ignored, while a 4 px move gives 16 and drags.
                    if((mousePosition - mouseDownPosition).sqrMagnitude >= 10f) {
                        battle.input.OnTouchDrag(owner, mousePosition, 0);
                    }
                }
                isMouseDown = isDown;
            }
        }
    }
}
