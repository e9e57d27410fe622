/*
 * Base UI-scene object that binds to a SceneObjectInfo and handles positioning, an optional shadow
 * and pointer input. Init must run before SetPosition or the pointer methods, which read info, and
 * Unload clears info again. Each Do* pointer method calls its overridable On* hook only when the
 * current battle's players.IsMy accepts the actor for this info, and returns whether it did.
 * DoPointerReset skips that check.
 */
namespace MW2.Gameplay.Scene {
    using Database;
    using Database.Managers;
    using Database.Map;
    using Managers.Multiplayer;
    using Modules;
    using Modules.Input;
    using Scene.Shadows;
    using UnityEngine;
    using UnityEngine.Extensions;
    using UnityEngine.UI.Windows;

    [System.Serializable]
    public class SceneObject : WindowComponent, IPointerClick, IPointerDown, IPointerUp, IPointerDoubleClick, IPointerReset, ISceneObject {

        /// <summary>
        /// Set by Init and cleared by Unload.
        /// </summary>
        [System.NonSerialized] public SceneObjectInfo info;
        /// <summary>
        /// Stays true after Unload, which clears only info.
        /// </summary>
        private bool inited;

        private UIShadow shadow;
        public float selectorRotation;

        public RectTransform rectTransform => this.GetRectTransform();

        public virtual void Init(SceneObjectInfo info) {

            this.info = info;

            this.inited = true;

        }

        /// <summary>
        /// Spawns a shadow from the source chosen out of the map database, parents it here with a
        /// matching transform and registers it with the shadows module.
        /// </summary>
        protected void InitShadow<T>(ShadowsModule shadowsModule, System.Func<DatabaseMap, T> getSource) where T : UIShadow {

            this.shadow = DatabaseManager.GetSource(getSource).Spawn();

            this.shadow.SetParent(this.transform);
            this.shadow.SetTransformAs();

            shadowsModule.Add(this.shadow);

        }

        public bool IsInited() {
            return this.inited;
        }

        public void SetSize(Vector2 size) {

            this.rectTransform.sizeDelta = size;
            
        }

        public Vector2 GetPosition() {

            return this.rectTransform.anchoredPosition;

        }

        public virtual void SetPosition(Vector2 position) {

            // Z copies y. For example, (10, 250) is stored as (10, 250, 250).
            this.rectTransform.anchoredPosition3D = new Vector3(position.x, position.y, position.y);

            this.info.OnPositionChanged();

        }

        internal bool DoPointerClick(Player actor) {

            // When the check fails, the hook is skipped and false tells the caller the input was
            // not handled.
            if (this.info.GetBattle().players.IsMy(actor, this.info) == true) {

                this.OnPointerClick(actor);

                return true;

            }

            return false;

        }

        internal bool DoPointerDoubleClick(Player actor) {
            if (this.info.GetBattle().players.IsMy(actor, this.info) == true) {
                this.OnPointerDoubleClick(actor);

                return true;
            }

            return false;
        }

        public virtual bool DoPointerDown(Player actor, UnityEngine.EventSystems.PointerEventData.InputButton button) {

            if (this.info.GetBattle().players.IsMy(actor, this.info) == true) {

                this.OnPointerDown(actor, button);

                return true;

            }

            return false;

        }

        public virtual bool DoPointerUp(Player actor, UnityEngine.EventSystems.PointerEventData.InputButton button) {

            if (this.info.GetBattle().players.IsMy(actor, this.info) == true) {

                this.OnPointerUp(actor, button);

                return true;

            }

            return false;

        }

        /// <summary>
        /// Runs for any actor without the IsMy check and always reports the input as handled.
        /// </summary>
        internal bool DoPointerReset(Player actor) {

            this.OnPointerReset(actor);

            return true;

        }

        public virtual void Unload() {

            this.info = null;

        }

        public virtual void OnPointerDown(Player actor, UnityEngine.EventSystems.PointerEventData.InputButton button) {}
        public virtual void OnPointerUp(Player actor, UnityEngine.EventSystems.PointerEventData.InputButton button) {}
        public virtual void OnPointerClick(Player actor) {}
        public virtual void OnPointerDoubleClick(Player actor) {}
        public virtual void OnPointerReset(Player actor) {}

    }

}
