/*
 * Draws a software cursor whose texture depends on what the pointer hovers, whether it is pressed,
 * and the local player's percent during a battle. InitializeLate loads the skill cursor texture,
 * creates a dedicated camera object carrying a CursorDrawer, and subscribes to joystick events
 * that hide the system cursor and turn off Rewired mouse input while player 0 uses a joystick.
 * OnEnable and OnDisable track pointer down and up into the pressed flag. Each LateUpdate first
 * picks an index from the battle state, then picks a texture array from the hover state, and hands
 * the resulting texture to the drawer.
 */
using UnityEngine;
using System.Collections;
using MW2.Gameplay;
using MW2.Managers.Input;
using MW2.Managers.Cursors;
using UnityEngine.UI.Windows;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Input;
using Rewired;
using UnityEngine.EventSystems;
using Rewired.Integration.UnityUI;

namespace MW2.Managers {

    public class CursorsManager : BaseManager<CursorsManager> {

        public CursorMode cursorMode;

        /// <summary>
        /// Shown instead of any other cursor while the battle's skill cursor icon is active.
        /// </summary>
        private Texture2D skill;
        /// <summary>
        /// Set by pointer down and cleared by pointer up; it selects the action cursor over the
        /// hovered cursor.
        /// </summary>
        private bool pressed = false;
        /// <summary>
        /// Set through ForceSelectable; while true the hovered or action cursor is used even when
        /// nothing selectable is under the pointer.
        /// </summary>
        private bool selectableForced = false;
        private CursorDrawer drawer;

        public CursorsManager() : base () {
        }

        public void OnEnable() {
            
            WindowSystemInput.onPointerDown.AddListener(this.OnPointerDown);
            WindowSystemInput.onPointerUp.AddListener(this.OnPointerUp);

        }

        public void OnDisable() {

            WindowSystemInput.onPointerDown.RemoveListener(this.OnPointerDown);
            WindowSystemInput.onPointerUp.RemoveListener(this.OnPointerUp);

        }

        public override IEnumerator InitializeLate(System.Action callback) {

            this.skill = DatabaseManager.GetSource<Texture2D>(x => x.cursorSkill);

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = false;
            this.pressed = false;
            Cursor.visible = true;
            
            this.cursorMode = CursorMode.Auto;
            
            // Depth 100000 makes this camera render after cameras with lower depth, a culling mask
            // of 0 draws no scene objects, an event mask of 0 keeps it out of UI event raycasts,
            // and clearing only depth keeps the colour image drawn before it.
            var cursorGo = new GameObject("CursorDrawer", typeof(Camera), typeof(CursorDrawer));
            var camera = cursorGo.GetComponent<Camera>();
            camera.depth = 100000f;
            camera.cullingMask = 0;
            camera.eventMask = 0;
            camera.orthographic = true;
            camera.clearFlags = CameraClearFlags.Depth;

            this.drawer = cursorGo.GetComponent<CursorDrawer>();

            JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);
            JoystickInputModule.onJoystickDisconnected.AddListener(this.OnJoystickDisconnected);

            return base.InitializeLate(callback);

        }

        private void OnJoystickConnected(Rewired.Player player) {

            // Only the first Rewired player switches between joystick and mouse; other players are
            // ignored.
            if (player.id != 0) return;
            
            // The cast gives null when a different input module is active, and then only cursor
            // visibility changes.
            var rewiredModule = EventSystem.current.currentInputModule as RewiredStandaloneInputModule;
            if (rewiredModule != null) rewiredModule.allowMouseInput = false;
            
            Cursor.visible = false;

        }

        private void OnJoystickDisconnected(Rewired.Player player) {

            if (player.id != 0) return;

            var rewiredModule = EventSystem.current.currentInputModule as RewiredStandaloneInputModule;
            if (rewiredModule != null) rewiredModule.allowMouseInput = true;

            // Clears the current UI selection when control returns to the mouse.
            EventSystem.current.SetSelectedGameObject(null);
            Cursor.visible = true;

        }

        private void OnPointerDown(int id) {

            this.pressed = true;

        }

        private void OnPointerUp(int id) {

            this.pressed = false;

        }

        public static void ShowIcon(Sprite icon, Vector2 offset) {

        }

        public static void ShowIcon(Texture2D icon, Vector2 offset) {

        }

        public static void HideIcon() {

        }

        public void LateUpdate() {

            if (this.drawer == null) return;

            // Index 0 is used outside a started, non-replay battle and when the battle has
            // NoPercentChooser; indices 1 to 4 are quarter bands of the percent.
            var index = 0;
            if (Battle.current != null &&
                Battle.current.HasMode(Battle.Mode.Replay) == false &&
                Battle.current.status == Battle.Status.Started) {
                if (Battle.current.ContainsFlag(BattleFlags.NoPercentChooser) == true) {
                    index = 0;
                } else {
                    // Returns early, so hover state is ignored while the skill cursor is shown.
                    if (Battle.current.GetRoot().skillCursorIcon.isActive == true) {
                        this.drawer.SetCursor(this.skill, Vector2.zero, this.cursorMode);
                        return;
                    }
                    // Only the first local player's percent drives the cursor, e.g. 0.6 is above
                    // 0.50 and at most 0.75, giving index 3; exactly 0.25 gives index 1.
                    var player = Battle.current.players.localPlayers[0];
                    var percent = Battle.current.input.GetPercent(player);
                    if (percent <= 0.25f) {
                        index = 1;
                    } else if (percent <= 0.50f) {
                        index = 2;
                    } else if (percent <= 0.75f) {
                        index = 3;
                    } else {
                        index = 4;
                    }
                }
            }

            var hasSelectable = false;
            var isInteractable = false;
            // A hovered interactable takes precedence over a hovered selectable; it counts as
            // interactable when IsInteractable or IsHoverCursorDefaultOnInactive is true.
            if (Manager.IsHovered() == true) {
                var interactable = Manager.GetHoveredInteractable();
                if (interactable == null) {
                    var selectable = Manager.GetHoveredSelectable();
                    if (selectable != null) {
                        isInteractable = selectable.interactable;
                        hasSelectable = selectable != null;
                    }
                } else {
                    isInteractable = interactable.IsInteractable() == true || interactable.IsHoverCursorDefaultOnInactive() == true;
                    hasSelectable = true;
                }
            }

            // Forced or hovered selectables get the hovered cursor (or action cursor while
            // pressed) when interactable, otherwise the wrong-hover cursor; everything else gets
            // the draggable cursor for a draggable object or the normal cursor.
            if (this.selectableForced == true || hasSelectable == true) {
                
                var cursor = default(Texture2D);
                if (this.selectableForced == true || isInteractable == true) {
                    cursor = this.pressed == false ? GetCursor(DatabaseManager.GetSource(x => x.CursorHovered), index) : GetCursor(DatabaseManager.GetSource(x => x.CursorAction), index);
                } else {
                    cursor = GetCursor(DatabaseManager.GetSource(x => x.CursorHoveredWrong), index);
                }
                this.drawer.SetCursor(cursor, Vector2.zero, this.cursorMode);
                
            } else {
                
                IDraggable draggableObject = null;
                if (Manager.IsHovered() == true) {
                    draggableObject = Manager.GetHoveredDraggable();
                }
                var cursor = default(Texture2D);
                if (draggableObject != null && draggableObject.IsDraggable()) {
                    cursor = GetCursor(DatabaseManager.GetSource(x => x.CursorDraggable), index);
                } else {
                    var normal = DatabaseManager.GetSource(x => x.CursorNormals);
                    cursor = GetCursor(normal, index);
                }
                this.drawer.SetCursor(cursor, Vector2.zero, this.cursorMode);

            }

        }

        /// <summary>
        /// Static entry point that routes to the singleton instance.
        /// </summary>
        public static void ForceSelectable(bool state) {
            BaseManager<CursorsManager>.instance.ForceSelectable_INTERNAL(state);
        }

        /// <summary>
        /// Indexes the array directly, so during a battle each cursor array needs at least five
        /// entries or an IndexOutOfRangeException is thrown.
        /// </summary>
        private Texture2D GetCursor(ResourceBase[] cursors, int index) {
            var cursor = cursors[index];
            return cursor.GetDirectRef<Texture2D>();
        }

        private void ForceSelectable_INTERNAL(bool state) {
            this.selectableForced = state;
        }

    }

}
