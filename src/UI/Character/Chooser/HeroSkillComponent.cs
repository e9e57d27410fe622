/*
 * Drives one HUD skill slot for a player. Init binds the slot to its owner, slot index, skill item
 * and callbacks, sets up the controller hot key, and refreshes the icon. Each call to
 * UpdateInfo(Player) turns the skill item's cooldown, slot lock and energy into fill amounts, a
 * ready flag and the enabled state, and plays a sound when the slot becomes ready. A press goes
 * through Toggle, which fires the press-down listeners and then the use callback with (this,
 * true). A one-finger drag moves the slot under the pointer and, on release, fires a cancel event
 * if released over the HUD bottom panel or an end event otherwise. OnDeinit removes every listener
 * and drops the cached references.
 */
using System;
using MW2.Database;
using MW2.Database.Input;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Input;
using MW2.Managers;
using MW2.UI.Gameplay.HUD;
using MW2.UI.Input;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Types;
using MW2.Database.EnergySkills;
using ME;
using Player = MW2.Gameplay.Player;

namespace MW2.UI.Character.Chooser
{
    public class HeroSkillComponent : ButtonWithTipComponent<SkillTipWindowType>, IBeginDragHandler, IEndDragHandler, IDragHandler
    {

        /// <summary>
        /// Passes the hero info and slot index to the tip window. Both are set only in Init, so
        /// before Init the tip gets null and 0.
        /// </summary>
        public override void OnParametersPass(SkillTipWindowType window)
        {
            window.OnParametersPass(heroInfo, slotIndex);
        }

        [HeaderAttribute("Component")]
        public ProgressComponent fill;

        public IconSize iconSize;

        /// <summary>
        /// Fired only by Use, always with true. Listeners are added in Init and cleared in
        /// OnDeinit.
        /// </summary>
        class OnUse : ME.Events.SimpleEvent<HeroSkillComponent, bool>
        {
        }

        public Image cooldownIcon;
        public Image cooldownBorder;

        public LinkerComponent hotKeyLinker;

        private InputHotKeyComponent hotKey;

        public GameObject choosedContainer;
        public GameObject readyContainer;
        public GameObject notReadyContainer;
        public GameObject readyToUseContainer;

        public ParticleSystem onClick;
        public ParticleSystem onUse;

        public int slotIndex;

        private bool opened;
        private bool choosed;

        /// <summary>
        /// Holds the use callback passed to Init.
        /// </summary>
        private readonly OnUse callbackOnUse = new OnUse();

        public WindowComponent listSource;

        public Animator onSkillUsed;

        private Player owner;

        private bool showHotKeys;

        private HeroInfo heroInfo;

        /// <summary>
        /// Drag events carry this component. Their listeners come from InitDragCallbacks.
        /// </summary>
        class DragSkill : ME.Events.SimpleEvent<HeroSkillComponent>
        {
        }

        private readonly DragSkill onSkillBeginDrag = new DragSkill();
        private readonly DragSkill onSkillDrag = new DragSkill();
        private readonly DragSkill onSkillEndDrag = new DragSkill();
        private readonly DragSkill onSkillCancelDrag = new DragSkill();

        private RectTransform bottomPanelTransform;
        private Camera containerCamera;

        public bool draggable = true;

        /// <summary>
        /// Plays the "SkillUse" animator state, stops the click particles started by Toggle, and
        /// starts the use particles. Each step is skipped if its reference is missing.
        /// </summary>
        public void OnSkillUsed()
        {
            if (this.onSkillUsed != null)
            {
                this.onSkillUsed.Play("SkillUse");
            }

            if (this.onClick != null)
            {
                this.onClick.Stop();
            }

            if (this.onUse != null)
            {
                this.onUse.Play();
            }
        }

        /// <summary>
        /// Stops only the click particles and plays no use effect.
        /// </summary>
        public void OnSkillCancel()
        {
            if (this.onClick != null)
            {
                this.onClick.Stop();
            }
        }

        public SkillData GetInfo()
        {
            return this.skillItem.skillData;
        }

        /// <summary>
        /// Caches the HUD effect camera and the RectTransform of the Tag3 layout container. OnDrag
        /// uses them to map screen points into panel space, and OnEndDrag uses them to hit-test the
        /// release point. A HUDScreen must be reachable through GetWindow.
        /// </summary>
        private void InitBottomPanelTransform()
        {
            var hudScreen = this.GetWindow<HUDScreen>();
            this.containerCamera = hudScreen.effectCamera;
            
            var bottomPanel = this.GetWindow<HUDScreen>().GetLayoutContainer(LayoutTag.Tag3);
            this.bottomPanelTransform = bottomPanel.transform as RectTransform;
        }

        /// <summary>
        /// Adds one listener to each drag event, then caches the panel and camera so drags work
        /// before the first OnBeginDrag refresh.
        /// </summary>
        public void InitDragCallbacks(Action<HeroSkillComponent> beginDrag, Action<HeroSkillComponent> drag, Action<HeroSkillComponent> endDrag, Action<HeroSkillComponent> cancelDrag)
        {
            this.onSkillBeginDrag.AddListener(beginDrag);
            this.onSkillDrag.AddListener(drag);
            this.onSkillEndDrag.AddListener(endDrag);
            this.onSkillCancelDrag.AddListener(cancelDrag);
            this.InitBottomPanelTransform();
        }

        /// <summary>
        /// Rebuilds the hot key only when the owner is a local human player and the connected
        /// controller's id equals the owner's local index.
        /// </summary>
        private void OnJoystickConnected(Rewired.Player player)
        {
            if (this.owner.isLocalNotBot == false) return;
            
            if (this.owner.localIndex != player.id) return;

            this.InitHotKey();
        }

        /// <summary>
        /// hotKeyLinker is dereferenced in both branches, so it must be assigned before Init. Slots
        /// 0–3 map to SelectSlot1–4, and any other index keeps the hot key's previous action.
        /// </summary>
        private void InitHotKey()
        {
            if (this.owner.isLocalNotBot && this.showHotKeys == true)
            {
                if (hotKey != null)
                {
                    switch (this.slotIndex)
                    {
                        case 0: hotKey.action = Database.Input.Action.SelectSlot1; break;
                        case 1: hotKey.action = Database.Input.Action.SelectSlot2; break;
                        case 2: hotKey.action = Database.Input.Action.SelectSlot3; break;
                        case 3: hotKey.action = Database.Input.Action.SelectSlot4; break;
                    }

                    hotKey.localPlayerIndex = this.owner.localIndex;
                    // Looks up the first input mode bound to the action and that mode's joystick
                    // button, then redraws the icon for the player's current mode and last input
                    // source.
                    var inputConfig = JoystickInputModule.instance.GetInputConfigByPlayerId(this.owner.localIndex);
                    hotKey.mode = inputConfig.FindFirstModeForAction(hotKey.action);
                    inputConfig.GetJoystickButton(hotKey.action, hotKey.mode, ref hotKey.joystickButton);
                    var mode = JoystickInputModule.GetMode(this.owner.localIndex);
                    var source = JoystickInputModule.GetLastInputSource(this.owner.localIndex);
                    hotKey.UpdateIcon();
                    hotKey.UpdateMode(mode, source);
                }

                hotKeyLinker.Show();
            }
            else
            {
                hotKeyLinker.Hide();
            }
        }


        /// <summary>
        /// The order matters. owner and showHotKeys must be set before InitHotKey reads them, and
        /// skillData before UpdateSkillImages. The slot ends in the state set by SetState(false).
        /// </summary>
        public void Init(Player owner, int slotIndex, SkillItem skillItem, HeroInfo heroInfo, System.Action onPressDown, System.Action<HeroSkillComponent, bool> callback, bool showHotKeys)
        {
            this.owner = owner;
            this.showHotKeys = showHotKeys;

            WeakReferenceInfo.Register(this);

            this.heroInfo = heroInfo;

            this.skillItem = skillItem;
            this.skillData = skillItem.skillData;
            this.slotIndex = slotIndex;
            this.onPressDown.AddListener(onPressDown);
            callbackOnUse.AddListener(callback);

            // Subscribes only when hot keys are shown, but OnDeinit removes the listener either
            // way.
            if (this.showHotKeys) JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);

            // Toggle becomes the button callback only for a local human player with hot keys
            // shown.
            if (this.owner.isLocalNotBot && this.showHotKeys && this.button != null)
            {
                this.SetCallback(this.Toggle);
            }

            this.InitHotKey();
            this.UpdateSkillImages();
            this.RefreshItems();
            this.SetState(false);
        }

        /// <summary>
        /// Returns the icon of the skill behind the player's first silence modificator. It returns
        /// null when no player is given or the player has no such modificator.
        /// </summary>
        private Sprite GetSilenceIcon(Player player = null)
        {
            if (player == null) return null;
            var silenceModificator = player.GetFirstOrDefaultModificator<Database.EnergySkills.Modificators.PlayersSilence.Modificator>();
            if (silenceModificator == null) return null;
            return silenceModificator.skillElement.skillItem.skillData.GetIcon(this.iconSize);
        }

        public void UpdateSkillImages(Player player = null)
        {
            // A silence icon wins over the slot's own icon. Called without a player, the method
            // shows the slot's icon. Only entries of images that are Image receive the sprite.
            var sprite = this.GetSilenceIcon(player) ?? this.skillData.GetIcon(this.iconSize);
            foreach (var item in this.images)
            {
                if (item is Image) (item as Image).sprite = sprite;
            }
        }

        public void SetInfo(SkillItem skillItem, bool changeOnShowBegin = false)
        {
            this.skillItem = skillItem;
            
            this.SetInfo(skillItem.skillData, changeOnShowBegin);
        }
        
        /// <summary>
        /// When changeOnShowBegin is true, the icon refresh waits until OnShowBegin. This overload
        /// leaves skillItem unchanged, so UpdateInfo(Player) still reads the cooldown of the stored
        /// item.
        /// </summary>
        public void SetInfo(SkillData skillData, bool changeOnShowBegin = false)
        {
            this.changeOnShowBegin = changeOnShowBegin;
            this.skillData = skillData;

            if (this.changeOnShowBegin == false)
            {
                this.UpdateInfo();
            }
        }

        private bool changeOnShowBegin;

        private void UpdateInfo()
        {
            this.SetState(false);
            this.SetImage(this.skillData.GetIcon(this.iconSize));
        }
        /// <summary>
        /// Returns an empty string unless choosed is true. Otherwise it returns the skill's full
        /// text, with 30 passed to GetFullText.
        /// </summary>
        public string PrepareText()
        {
            if (this.choosed == false)
            {
                return string.Empty;
            }

            return this.skillData.GetFullText(30);
        }

        public void RefreshItems()
        {
            this.choosedContainer.SetActive(true);
        }

        /// <summary>
        /// Example: a cooldownProgress of 1.3 clamps to 1. If the item's slot is enabled in
        /// owner.enableSkills and the skill has enough energy, the slot is ready. A progress of 0.6
        /// fills the bars to 0.6 and is not ready. With no skill item, nothing changes.
        /// </summary>
        public void UpdateInfo(Player owner)
        {
            const bool ENOUGH_ENERGY = true;

            if (this.skillItem == null)
            {
                return;
            }

            var cooldownProgress = this.skillItem.cooldownProgress;
            cooldownProgress = Mathf.Clamp01(cooldownProgress);

            // The lock is indexed by the skill item's own slotIndex, not by this component's
            // slotIndex.
            var notLocked = owner.enableSkills[this.skillItem.slotIndex];

            var readyToUse = notLocked == true && (cooldownProgress >= 1f && this.skillItem.skillData.IsEnoughEnergy(owner) == ENOUGH_ENERGY);

            if (this.cooldownIcon != null)
            {
                this.cooldownIcon.fillAmount = cooldownProgress;
            }

            if (this.cooldownBorder != null)
            {
                this.cooldownBorder.fillAmount = cooldownProgress;
            }

            if (this.fill != null && this.fill.bar != null)
            {
                this.fill.bar.value = cooldownProgress;
            }

            // The sound plays only when the slot goes from not ready to ready. lastIsReady starts
            // false, so the first call that finds the skill ready also plays it. The local check
            // uses the stored owner, while the sound comes from the passed owner's race.
            if (this.owner.isLocalNotBot && this.lastIsReady == false)
            {
                if (readyToUse)
                {
                    AudioManager.Play(owner.race.audioSkillReady);
                }
            }

            // lastIsReady also decides whether OnBeginDrag may start a drag.
            this.lastIsReady = readyToUse;

            if (this.readyToUseContainer != null)
            {
                this.readyToUseContainer.SetActive(readyToUse);
            }

            this.SetEnabledState(readyToUse);
        }

        private bool lastIsReady;

        private int selectedFramesCount;

        private HeroSkillItemComponent currentSelected;

        /// <summary>
        /// Ignores the call when the list is not opened, when from is not the current selection, or
        /// when a move was already handled this frame. The last check stops a move from advancing
        /// twice in one frame.
        /// </summary>
        public void Move(MoveDirection direction, HeroSkillItemComponent from)
        {
            if (this.opened == false) return;
            if (from != this.currentSelected) return;
            if (Time.frameCount == this.selectedFramesCount) return;
            this.selectedFramesCount = Time.frameCount;

            var item = this.currentSelected.GetNavigation(direction);
            if (item != null)
            {
                this.MoveSelect(item);
            }
        }

        /// <summary>
        /// Clears the hover look on the current item before forgetting it.
        /// </summary>
        public void MoveHide()
        {
            if (this.currentSelected != null)
            {
                this.currentSelected.OnPointerExit();
            }

            this.currentSelected = null;
        }

        /// <summary>
        /// Unhovers the previous item first, so only one item appears hovered at a time.
        /// </summary>
        public void MoveSelect(HeroSkillItemComponent item)
        {
            this.MoveHide();
            item.OnPointerEnter();

            this.currentSelected = item;
        }

        public void Use()
        {
            this.callbackOnUse.Invoke(this, true);
        }

        /// <summary>
        /// Ignored when the player's last input came from touch, or when a battle is running and
        /// its HUD is inactive. Otherwise the press-down listeners fire, the click particles start,
        /// and then Use runs.
        /// </summary>
        public void Toggle()
        {
            if (JoystickInputModule.GetLastInputSource(this.owner.localIndex) == InputSource.Touch) return;

            if (Battle.current != null && Battle.current.GetRoot().hudScreen.GetActiveState() == ActiveState.Inactive) return;

            this.onPressDown.Invoke();
            
            if (this.onClick != null)
            {
                this.onClick.Play();
            }

            this.Use();
        }

        private Vector2 originPosition;

        public Vector2 dragPosition { get; private set; }
        public bool isDragStarted { get; private set; }

        /// <summary>
        /// Needs exactly one touch. isDragStarted is cleared before the readiness check, so a skill
        /// that is not ready cannot continue an earlier drag. The start position is stored so
        /// OnEndDrag can restore it.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (draggable == false) return;

            if (UnityEngine.Input.touchCount != 1) return;

            this.isDragStarted = false;
            if (this.lastIsReady == false) return;

            this.InitBottomPanelTransform();
            
            this.originPosition = this.transform.localPosition;
            
            this.SetHoverState(false);

            this.isDragStarted = true;
            this.dragPosition = eventData.position;
            this.onSkillBeginDrag.Invoke(this);
        }

        /// <summary>
        /// Snaps the slot back to its start position. A release inside the bottom panel fires the
        /// cancel event, and any other release fires the end event. The touch count is not checked
        /// here.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (draggable == false) return;

            if (this.isDragStarted == false) return;

            this.transform.localPosition = this.originPosition;
            
            this.dragPosition = eventData.position;
            this.SetHoverState(true);

            if (RectTransformUtility.RectangleContainsScreenPoint(this.bottomPanelTransform, eventData.position, this.containerCamera))
            {
                this.onSkillCancelDrag.Invoke(this);
            }
            else
            {
                this.onSkillEndDrag.Invoke(this);
            }
        }

        /// <summary>
        /// The pointer is mapped into the bottom panel's local space and then shifted by the
        /// parent's position, with x negated. Example: a local point of (100, 50) with the parent
        /// at (20, 10) gives a position of (80, 60).
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (draggable == false) return;

            if (UnityEngine.Input.touchCount != 1) return;

            if (this.isDragStarted == false) return;
            
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.bottomPanelTransform, eventData.position, this.containerCamera, out localPoint);
            var parentPos = this.transform.parent.localPosition;
            this.transform.localPosition = localPoint + new Vector2(-parentPos.x, parentPos.y);
            this.dragPosition = eventData.position;
            this.onSkillDrag.Invoke(this);
        }

        /// <summary>
        /// Invoked by Toggle. Listeners are added in Init and removed in OnDeinit.
        /// </summary>
        private readonly OnPressDownEvent onPressDown = new OnPressDownEvent();

        class OnPressDownEvent : ME.Events.SimpleEvent
        {
        }

        /// <summary>
        /// Subscribed to WindowSystemInput.onPointerDown in OnInit and removed in OnDeinit.
        /// </summary>
        public void OnPressDown(int id)
        {

        }

        private SkillItem _skillItem;

        private SkillData _skillData;

        private SkillItem skillItem { get { return this._skillItem; } set { this._skillItem = value; } }

        private SkillData skillData { get { return this._skillData; } set { this._skillData = value; } }

        /// <summary>
        /// Fills hotKey from the linker. InitHotKey sets up the hot key only if this lookup has
        /// already run.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();
            
            WindowSystemInput.onPointerDown.AddListener(this.OnPressDown);

            if (this.hotKeyLinker != null)
            {
                this.hotKeyLinker.Get(ref hotKey);
            }
        }

        /// <summary>
        /// Unsubscribes from the global joystick and pointer events and clears every local event
        /// before base teardown, so no listener outlives the component.
        /// </summary>
        public override void OnDeinit(System.Action callback)
        {
            JoystickInputModule.onJoystickConnected.RemoveListener(this.OnJoystickConnected);
            this.listSource = null;
            this.onSkillUsed = null;
            this.fill = null;

            this.cooldownIcon = null;
            this.cooldownBorder = null;
            this.hotKeyLinker = null;
            this.hotKey = null;

            this.choosedContainer = null;
            this.readyContainer = null;
            this.notReadyContainer = null;
            this.readyToUseContainer = null;

            this.onClick = null;
            this.onUse = null;
            this.owner = null;

            WindowSystemInput.onPointerDown.RemoveListener(this.OnPressDown);

            this.heroInfo = null;
            this.skillItem = null;
            this.skillData = null;
            this.onPressDown.RemoveAllListeners();
            this.callbackOnUse.RemoveAllListeners();

            this.onSkillBeginDrag.RemoveAllListeners();
            this.onSkillDrag.RemoveAllListeners();
            this.onSkillEndDrag.RemoveAllListeners();
            this.onSkillCancelDrag.RemoveAllListeners();

            base.OnDeinit(callback);
        }

        /// <summary>
        /// Applies an icon change that SetInfo put off with changeOnShowBegin.
        /// </summary>
        public override void OnShowBegin()
        {
            base.OnShowBegin();

            if (this.changeOnShowBegin == true)
            {
                this.UpdateInfo();
            }
        }

        public void SetLostCount(int count)
        {
            
        }
    }
}
