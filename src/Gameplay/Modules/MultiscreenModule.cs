/*
 * Scrolls the gameplay view with the arrow keys. Each Update adds the held key directions to a
 * velocity and normalizes it. A smoothing factor ramps it up while keys are held and down after
 * release. The move is blocked if any corner of the screen would leave the map's gameplay rect. An
 * accepted move shifts the renderer, gameplay root and background root, forces a camera render,
 * and raises onOffsetChanged. OnLoadEnd must run before Update, because it caches the roots and
 * the screen size; holding Home resets everything.
 */
using UnityEngine;
using MW2.UI.Gameplay.Gameplay;
using ME.Events;
using MW2.UI.Gameplay.GameplayBackground;

namespace MW2.Gameplay.Modules
{
    [System.Serializable]
    public class MultiscreenModule : ModuleBase
    {
        public class OnOffsetChangedEvent : SimpleEvent<Vector3>
        {
        }

        /// <summary>
        /// Cached on load, and re-read from the map preferences on every RestrictMapRect call.
        /// </summary>
        private Rect mapRect;
        private Vector2 screenSize;
        private Vector2 screenSizeHalf;

        private Transform gameplayRoot;
        private Transform backgroundRoot;

        /// <summary>
        /// Move subtracts each delta, so holding Right moves the roots left. offset3D is the same
        /// value with z 0 for transforms.
        /// </summary>
        private Vector2 offset;
        private Vector3 offset3D;

        /// <summary>
        /// Kept in 0..1 and multiplied into speed. It rises by the world increase step per frame
        /// while a key is held and falls by the decrease step otherwise.
        /// </summary>
        private float smoothValue;
        /// <summary>
        /// Not cleared on release. It is normalized each frame, so after keys are released the view
        /// keeps its direction and slows to a stop as smoothValue decays.
        /// </summary>
        private Vector2 velocity;

        public readonly OnOffsetChangedEvent onOffsetChanged = new OnOffsetChangedEvent();

        public MultiscreenModule()
        {
        }

        public MultiscreenModule(Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root)
            : base(battle, root)
        {
        }

        public override void OnLoadEnd()
        {
            base.OnLoadEnd();

            var gameplayRootObject = battle.GetRoot().GetWindow<GameplayScreen>();
            var backgroundRootObject = gameplayRootObject.GetBackground().GetWindow<GameplayBackgroundScreen>();

            this.gameplayRoot = gameplayRootObject.GetCurrentLayout().GetLayoutInstance().root.transform;
            this.backgroundRoot = backgroundRootObject.GetCurrentLayout().GetLayoutInstance().root.transform;

            screenSize = gameplayRootObject.GetSize();
            screenSizeHalf = screenSize*0.5f;

            mapRect = battle.map.preferences.gameplayRect;
        }

        public Vector2 GetOffset()
        {
            return this.offset;
        }

        public Vector3 GetOffset3D()
        {
            return this.offset3D;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            UpdateMove(deltaTime);
            UpdateReset();
        }

        private void UpdateReset()
        {
            // GetKey reports a held key, so the view is reset on every frame Home stays down.
            if (!UnityEngine.Input.GetKey(KeyCode.Home)) return;

            Reset();
        }

        private void UpdateMove(float deltaTime)
        {
            var leftKey = UnityEngine.Input.GetKey(KeyCode.LeftArrow);
            var rightKey = UnityEngine.Input.GetKey(KeyCode.RightArrow);
            var upKey = UnityEngine.Input.GetKey(KeyCode.UpArrow);
            var downKey = UnityEngine.Input.GetKey(KeyCode.DownArrow);

            var moving = false;
            if (leftKey)
            {
                velocity += Vector2.left;
                moving = true;
            }

            if (rightKey)
            {
                velocity += Vector2.right;
                moving = true;
            }

            if (upKey)
            {
                velocity += Vector2.up;
                moving = true;
            }

            if (downKey)
            {
                velocity += Vector2.down;
                moving = true;
            }

            // Example: Left and Up held makes velocity (-1,1), which normalizes to about
            // (-0.707,0.707). After release it stays there while smoothValue falls to 0.
            if (moving == true)
            {
                smoothValue += battle.parameters.world.multiscreenSmoothStepIncrease;
            }
            else
            {
                smoothValue -= battle.parameters.world.multiscreenSmoothStepDecrease;
            }

            smoothValue = Mathf.Clamp01(smoothValue);
            // Normalizing a zero vector yields zero, so with no keys ever pressed no move happens.
            velocity.Normalize();
            // Distance is direction × deltaTime × scroll speed × smoothValue. Example: dt 0.02,
            // speed 500, smooth 0.5 moves 5 units.
            Move(velocity*deltaTime*battle.parameters.world.multiscreenScrollSpeed*smoothValue);
        }

        public void Move(Vector2 delta)
        {
            // Idle frames skip Apply, so no forced camera render happens each frame.
            if (delta == Vector2.zero) return;


            delta = RestrictMapRect(delta);

            if (delta == Vector2.zero)
            {
                // A blocked move reverses velocity. Example: velocity (-1,0) blocked becomes
                // (1,0). If Left is still held, the next frame adds (-1,0), which gives zero, so
                // the view stays put.
                velocity = -velocity;
                return;
            }

            offset -= delta;
            offset3D = new Vector3(offset.x, offset.y, 0);
            Apply();
        }

        public void Reset()
        {
            velocity = Vector2.zero;
            offset = Vector2.zero;
            offset3D = Vector3.zero;
            smoothValue = 0f;
            Apply();
        }

        public Vector2 RestrictMapRect(Vector2 delta)
        {
            // In editor mode the movement is unrestricted.
            if (battle.HasMode(Battle.Mode.Editor)) return delta;

            mapRect = battle.map.preferences.gameplayRect;

            // The four corners of a screen-sized rect centred on the next offset. With a half size
            // of (960,540) and a next offset of (0,0), the corners are (±960,±540).
            var nextOffset = offset - delta;
            var nextPos1 = new Vector2(nextOffset.x - screenSizeHalf.x, nextOffset.y + screenSizeHalf.y);
            var nextPos2 = new Vector2(nextOffset.x + screenSizeHalf.x, nextOffset.y + screenSizeHalf.y);
            var nextPos3 = new Vector2(nextOffset.x - screenSizeHalf.x, nextOffset.y - screenSizeHalf.y);
            var nextPos4 = new Vector2(nextOffset.x + screenSizeHalf.x, nextOffset.y - screenSizeHalf.y);

            // Any corner outside the rect cancels the whole delta, so the view does not slide
            // along an edge. Unity's Rect.Contains excludes the max edges, so a corner exactly on
            // xMax or yMax also blocks.
            if (!mapRect.Contains(nextPos1)) delta = Vector2.zero;
            if (!mapRect.Contains(nextPos2)) delta = Vector2.zero;
            if (!mapRect.Contains(nextPos3)) delta = Vector2.zero;
            if (!mapRect.Contains(nextPos4)) delta = Vector2.zero;

            return delta;
        }

        public void Apply()
        {
            // Shifts the renderer, both roots and the camera render before raising the event, so
            // listeners see the moved view.
            battle.GetRender().SetOffset(offset);
            gameplayRoot.localPosition = offset3D;
            backgroundRoot.localPosition = offset3D;
            battle.GetRoot().GetWindow().workCamera.Render();
            onOffsetChanged.Invoke(offset3D);
        }
    }
}
