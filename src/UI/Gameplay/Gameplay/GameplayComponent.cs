/*
 * Bridges the running battle and the gameplay window. Once loading ends, it subscribes its
 * handlers to the static MouseInputModule events and passes each pointer, drag, scroll and
 * joystick event to the current battle's input, but only while that battle exists, has started and
 * has an input. Update ticks the battle every frame, and the application pause and focus events,
 * hooked in OnInit and unhooked in OnDeinit, go to the battle or the HUD. It also owns a pooled
 * selection rectangle that is shown per actor, and at load end it wires up the HUD or hides its
 * layer and rescales the point views, with OnUnload undoing that wiring.
 */
using System;
using MW2.Extensions;
using MW2.Gameplay.Modules.Input;
using MW2.Managers;
using MW2.UI.Gameplay.Gameplay.Components;
using MW2.UI.Gameplay.HUD;
using MW2.UI.Gameplay.Selection;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;

namespace MW2.UI.Gameplay.Gameplay
{
    public class GameplayComponent : WindowComponent
    {
        public float gameplayScale = 1f;
        public float gameplayScaleScrollSpeed = 1f;
        /// <summary>
        /// Applied to every point's RectTransform in OnLoadEnd when targetPreferences is valid.
        /// </summary>
        public float pointsScale = 1.15f;
        /// <summary>
        /// Passed to each point's HUD SetScale in the same OnLoadEnd loop.
        /// </summary>
        public float bublesScale = 1.5f;
        public TargetPreferences targetPreferences;
        public Material fowMaterial;
        public Layers layers;
        public SelectionComponent selection;
        public SelectionComponent selectionRect;
        public DirectionVisualizerComponent directionVisualizerSource;
        public BorderVisualizerComponent borderVisualizerSource;
        public SkillCursorIcon skillCursorIcon;
        public Transform deathPoint;

        /// <summary>
        /// Set in OnLoadEnd only when the HUD is wanted; while it is null the pause handler skips
        /// its back action.
        /// </summary>
        [HideInInspector] public HUDScreen hudScreen;

        private Vector3 stanaloneLastInputPosition;
        private Vector3 inputPosition;
        /// <summary>
        /// The one spawned rectangle reused across ShowRect calls; it is null until the first call
        /// and again after HideRect.
        /// </summary>
        private SelectionComponent lastSelectionRect;

        /// <summary>
        /// Read from Battle.current on every access, so each handler sees the battle that is
        /// current at call time rather than one captured earlier.
        /// </summary>
        private MW2.Gameplay.Battle battle => MW2.Gameplay.Battle.current;

        [Serializable]
        public class Layers
        {
            public Transform points;
            public RectTransform hud;
            public RectTransform selectionLayer;
            public RectTransform events;
        }

        public override void OnInit()
        {
            base.OnInit();

            UnityAPIManager.onApplicationPause.AddListener(OnApplicationPauseEvent);
            UnityAPIManager.onApplicationFocus.AddListener(OnApplicationFocusEvent);
        }

        public override void OnDeinit(Action callback)
        {
            base.OnDeinit(callback);

            UnityAPIManager.onApplicationPause.RemoveListener(OnApplicationPauseEvent);
            UnityAPIManager.onApplicationFocus.RemoveListener(OnApplicationFocusEvent);

            // Dropping references after unsubscribing keeps later calls from reaching released
            // scene objects; OnUnload null-checks layers and selectionRect, so it can still run
            // after this.
            hudScreen = null;
            layers = null;
            selection = null;
            selectionRect = null;
            directionVisualizerSource = null;
            borderVisualizerSource = null;
            skillCursorIcon = null;
            deathPoint = null;
            lastSelectionRect = null;
        }

        public Transform GetTargetDeathPoint()
        {
            return deathPoint;
        }

        public float GetGameplayScale()
        {
            return gameplayScale;
        }

        #region Mouse input

        /// <summary>
        /// Every mouse handler below uses the same guard: the event is dropped unless a battle is
        /// current, its status is Started and it has an input, so events that arrive during loading
        /// or after the battle ends are ignored.
        /// </summary>
        public void OnBeginDrag(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnBeginDrag(eventData);
        }

        public void OnEndDrag(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnEndDrag(eventData);
        }

        public void OnDrag(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnDrag(eventData);
        }

        public void OnMove(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnMove(eventData.actor, eventData.position);
            // When a skill cursor icon is assigned, it follows the pointer after the battle input
            // has handled the move.
            if (skillCursorIcon != null)
            {
                skillCursorIcon.SetPosition(eventData.position);
            }
        }

        public void OnPointerClick(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnPointerClick(eventData);
        }

        public void OnPointerDown(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnPointerDown(eventData);
        }

        public void OnPointerUp(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnPointerUp(eventData);
        }

        public void OnScroll(MouseInputModule.MouseEventData eventData)
        {
            if (battle == null || battle.status != MW2.Gameplay.Battle.Status.Started || battle.input == null) return;
            battle.input.OnScroll(eventData);
        }

        public void OnJoystickKey(JoystickEventData eventData)
        {
            if (MW2.Gameplay.Battle.current == null || MW2.Gameplay.Battle.current.status != MW2.Gameplay.Battle.Status.Started) return;
            if (battle.input == null) return;

            // The same joystick event goes first to the keyboard-action handler and then to the
            // joystick handler.
            battle.input.OnKeyboardActionFired(eventData);
            battle.input.OnJoystickKey(eventData);
        }

        #endregion


        /// <summary>
        /// Ticks the battle every frame whenever one is current, whatever its status, unlike the
        /// input handlers.
        /// </summary>
        public void Update()
        {
            if (battle != null) battle.UpdateTick();
        }

        public void OnApplicationFocusEvent(bool focusStatus)
        {
            if (MW2.Gameplay.Battle.current == null) return;

            SetFocusStateToBattle(focusStatus);
        }

        public void OnApplicationPauseEvent(bool pauseStatus)
        {
            if (MW2.Gameplay.Battle.current == null) return;

            // Only a pause in a non-multiplayer battle triggers the HUD back action; resuming
            // (pauseStatus false) or any multiplayer battle does nothing here.
            if (pauseStatus && !MW2.Gameplay.Battle.current.parameters.common.isMultiplayer)
            {
                if (battle != null && hudScreen != null) hudScreen.OnBackAction();
            }
        }

        private void SetFocusStateToBattle(bool focusStatus)
        {
            if (battle == null) return;
            battle.OnFocusChanged(focusStatus);
        }

        /// <summary>
        /// Moves the actor's input to the joystick's current position without screen conversion. It
        /// returns early when there is no input or the actor has no joystick, and unlike the mouse
        /// handlers it does not check the battle status.
        /// </summary>
        public void EnableJoystickInputPosition(MW2.Gameplay.Player actor)
        {
            if (battle.input == null) return;
            JoystickInputStrategyBase joystick = battle.input.GetJoystick(actor);
            if (joystick == null) return;
            battle.input.OnMoveWithoutScreenConversion(actor, joystick.CurrentPosition);
        }

        #region Rect

        public void ShowRect(MW2.Gameplay.Player actor, Rect rect)
        {
            // The rectangle is spawned from the pool only once and takes the transform of the
            // selectionRect template; later calls reuse it and only update its rect, visibility,
            // blinking and the actor's color.
            if (lastSelectionRect == null)
            {
                lastSelectionRect = selectionRect.Spawn<SelectionComponent>();
                lastSelectionRect.SetTransformAs(selectionRect);
            }

            lastSelectionRect.SetRect(rect);
            lastSelectionRect.Show();
            lastSelectionRect.StartBlink();
            lastSelectionRect.SetColor(actor.GetSelectionColor());
        }

        public void HideRect()
        {
            if (lastSelectionRect != null)
            {
                // Capturing the instance in a local lets the hide-completion callback recycle that
                // exact object, even though the field is cleared at once and a new ShowRect may
                // spawn another.
                var component = lastSelectionRect;

                component.Hide(() => { component.Recycle(); });
            }

            lastSelectionRect = null;
        }

        #endregion

        public void OnLoadBegin(MW2.Gameplay.Battle battle, Action callback)
        {
            // Nothing is loaded here; the callback runs synchronously, so the loader carries on at
            // once.
            callback.Invoke();
        }

        public void OnLoadEnd()
        {
            // Removing before adding keeps each handler registered once, even if OnLoadEnd runs
            // again without OnUnload in between.
            ClearMouseEventDelegates();
            InitMouseEventDeledates();

            // Prepares two pooled instances of the selection rectangle for ShowRect to spawn from.
            selectionRect.CreatePool(2);

            // HasNoMode(NoHUD) being true means the HUD is wanted, and the window is then expected
            // to implement IGameplayScreen; otherwise the HUD layer is switched off.
            if (battle.HasNoMode(MW2.Gameplay.Battle.Mode.NoHUD))
            {
                var screen = (GetWindow() as IGameplayScreen);
                hudScreen = screen.GetHUD();
            }
            else
            {
                layers.hud.gameObject.SetActive(false);
            }

            if (skillCursorIcon != null)
            {
                skillCursorIcon.Disable();
            }

            // Example: with pointsScale 1.15 and bublesScale 1.5, every point view becomes 1.15
            // times its size on each axis and its HUD gets scale 1.5.
            if (targetPreferences.IsValid())
            {
                for (var i = 0; i < battle.gameplay.points.Count; i++)
                {
                    var point = battle.gameplay.points[i].viewController;
                    point.hud.SetScale(bublesScale);
                    point.rectTransform.localScale = Vector3.one * pointsScale;
                }
            }
        }

        public void OnUnload()
        {
            if (layers != null && layers.hud != null)
            {
                // Brings the HUD layer back under this component's transform in case it was moved
                // under another parent during play, as HUDControllerComponent.AddLayer does.
                layers.hud.SetParent(transform);
            }

            if (selectionRect != null)
            {
                // Clears the pool created in OnLoadEnd.
                selectionRect.ClearPool();
            }

            ClearMouseEventDelegates();
        }

        /// <summary>
        /// Paired with InitMouseEventDeledates; both list the same eight events, so unloading
        /// leaves none of these handlers attached to the static MouseInputModule events.
        /// </summary>
        private void ClearMouseEventDelegates()
        {
            MouseInputModule.onDownEvent.RemoveListener(OnPointerDown);
            MouseInputModule.onClickEvent.RemoveListener(OnPointerClick);
            MouseInputModule.onUpEvent.RemoveListener(OnPointerUp);
            MouseInputModule.onMoveEvent.RemoveListener(OnMove);
            MouseInputModule.onBeginDragEvent.RemoveListener(OnBeginDrag);
            MouseInputModule.onDragEvent.RemoveListener(OnDrag);
            MouseInputModule.onEndDragEvent.RemoveListener(OnEndDrag);
            MouseInputModule.onScrollEvent.RemoveListener(OnScroll);
        }

        private void InitMouseEventDeledates()
        {
            MouseInputModule.onDownEvent.AddListener(OnPointerDown);
            MouseInputModule.onClickEvent.AddListener(OnPointerClick);
            MouseInputModule.onUpEvent.AddListener(OnPointerUp);
            MouseInputModule.onMoveEvent.AddListener(OnMove);
            MouseInputModule.onBeginDragEvent.AddListener(OnBeginDrag);
            MouseInputModule.onDragEvent.AddListener(OnDrag);
            MouseInputModule.onEndDragEvent.AddListener(OnEndDrag);
            MouseInputModule.onScrollEvent.AddListener(OnScroll);
        }
    }
}
