/*
 * Drives one hero's portrait panel in battle: avatar border, hero icon, king points, a stat tip,
 * an emotions picker and played emotions. SetInfo binds the panel to a player and subscribes to
 * that player's king points and morale events and to the battle's point capture and conversion
 * events, which OnDeinit removes again. King points arrive through an event into pointsValue and
 * are drawn in LateUpdate only when they differ from the last drawn value. Morale changes, and
 * smithy capture or conversion by this player, recompute the tip from the player's shield, damage
 * and speed coefficients. For a local non-bot player outside replay, the avatar click or its hot
 * key opens the emotions picker, and a chosen emotion is sent through the player.
 */
using System.Linq;
using MW2.Database;
using MW2.UI.Gameplay.HUD;
using MW2.UI.Input;
using MW2.UI.Menu.Components;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using HotKeyComponent = MW2.UI.Input.HotKeyComponent;
using PlayerInput = MW2.Managers.Input.PlayerInput;
using MW2.Managers.Input;
using MW2.Gameplay.HUD.Components;
using MW2.Managers;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using Manager = MW2.Managers.Input.Manager;
using MW2.Gameplay.Modules.Gameplay;
using System;

namespace MW2.UI.Character.Chooser {
    public class HeroInfoComponent : PlayerInfoComponent {

        [Header("Hero Info")]
        public ButtonComponent image;
        public ImageComponent dialogIcon;
        public LinkerComponent emotionsPanelLinker;
        /// <summary>
        /// Fetched from emotionsPanelLinker in OnInit; this is the picker that OnAvatarClick opens
        /// and the hot key toggles.
        /// </summary>
        private EmotionsComponent emotionsPanel;
        public LinkerComponent emotionLinker;
        public TextComponent value;
        public ImageComponent imageBorder;
        public TipStatComponent tipStat;


        /// <summary>
        /// Latest floored king points from OnKingPointsChanged; stays -1 until SetInfo runs, which
        /// resets it to 0.
        /// </summary>
        private Int32 pointsValue = -1;
        /// <summary>
        /// Value last written to the text; LateUpdate compares it with pointsValue so the text is
        /// only set when the value changes.
        /// </summary>
        private Int32 oldPointsValue = -1;

        /// <summary>
        /// Passed to EmotionView.Play each time an emotion runs.
        /// </summary>
        private Int32 cornerIndex;
        private HeroInfo heroInfo;

        public Player player;

        public override void OnInit() {

            base.OnInit();

            // Both linkers are hidden immediately at init, so the picker and the emotion view
            // start out hidden with no appearance animation.
            this.emotionsPanelLinker.Get(ref this.emotionsPanel);
            this.emotionsPanelLinker.Hide(AppearanceParameters.Default().ReplaceImmediately(true));

            this.emotionLinker.Hide(AppearanceParameters.Default().ReplaceImmediately(true));
        }

        public override void OnDeinit(Action callback) {
            base.OnDeinit(callback);
            // Listeners are only removed while a player is bound and a battle exists, because the
            // point events live on the current battle's gameplay.
            if(this.player != null && MW2.Gameplay.Battle.current != null) {
                this.player.onKingPointsChanged.RemoveListener(this.OnKingPointsChanged);
                this.player.onMoraleChanged.RemoveListener(this.OnMoraleChanged);
                MW2.Gameplay.Battle.current.gameplay.onPointCatched.RemoveListener(OnPointCatched);
                MW2.Gameplay.Battle.current.gameplay.onPointConvertEnd.RemoveListener(OnPointConverted);
            }
        }

        /// <summary>
        /// Reads the three coefficients from the bound player at call time, so every refresh shows
        /// current values.
        /// </summary>
        public void ShowTipGlobal() {
            var shieldCoef = this.player.GetShieldCoefficient();
            var attackCoef = this.player.GetDamageCoefficient();
            var speedCoef = this.player.GetSpeedCoefficient();
            this.ShowTip(new TipStatComponent.GlobalParameters() {
                shield = shieldCoef,
                attack = attackCoef,
                speed = speedCoef
            });
        }

        public void ShowTip(TipStatComponent.GlobalParameters parameters) {
            this.tipStat.SetInfo(parameters, this.player.isLocalNotBot);
        }

        
        /// <summary>
        /// Refreshes the tip when this panel's player catches a point whose base module is a
        /// smithy.
        /// </summary>
        private void OnPointCatched(Player newPlayer, MW2.Gameplay.Scene.Point point) {
            var info = point.info as PointInfo;
            if(newPlayer == this.player && info.baseModule.type == PointInfo.Type.Smithy) {
                this.ShowTipGlobal();
            }
        }

        /// <summary>
        /// Refreshes the tip when a point owned by this panel's player finishes converting into a
        /// smithy; typeFrom is not used.
        /// </summary>
        private void OnPointConverted(MW2.Gameplay.Scene.Point point, PointInfo.Type typeFrom, PointInfo.Type typeTo) {
            if(typeTo == PointInfo.Type.Smithy && point.info.GetOwner() == this.player) {
                this.ShowTipGlobal();
            }
        }

        private void OnMoraleChanged(Player player) {
            this.ShowTipGlobal();
        }

        /// <summary>
        /// Binds the panel to a player and may be called again to rebind; the previous player's
        /// king points listener is dropped first. Battle.current must be set, since the replay
        /// check and the point events read it.
        /// </summary>
        public void SetInfo(HeroInfo heroInfo, Player player, Int32 cornerIndex) {

            this.cornerIndex = cornerIndex;
            this.heroInfo = heroInfo;
            if(this.player != null) {
                this.player.onKingPointsChanged.RemoveListener(this.OnKingPointsChanged);
            }
            this.player = player;

            AvatarsManager.SetImage(this.imageBorder, AvatarsManager.Type.Medium, (Byte)player.userInfo.avatarBorderIndex);
            this.image.SetImage(heroInfo.GetIcon(IconSize.Small));
            this.image.GetImageSource().enabled = true;

            // Only a local non-bot player outside a replay gets the dialog icon and a clickable
            // avatar; otherwise the click callback is removed, so a rebound panel stops reacting
            // to clicks.
            if(this.player.isLocalNotBot == true && MW2.Gameplay.Battle.current.HasMode(MW2.Gameplay.Battle.Mode.Replay) == false) {

                this.dialogIcon.Show(AppearanceParameters.Default().ReplaceImmediately(true));
                this.image.SetCallback(this.OnAvatarClick);

                var components = this.dialogIcon.GetSubComponents();
                // DefaultIfEmpty().First() yields null when the icon has no HotKeyComponent, which
                // the check below handles.
                var hotKeyComponent = components.OfType<HotKeyComponent>().DefaultIfEmpty().First();
                if(hotKeyComponent != null) {
                    hotKeyComponent.SetPlayerIndex(Manager.GetInputPlayerIndexById(player.localIndex));
                }

            } else {

                this.dialogIcon.Hide(AppearanceParameters.Default().ReplaceImmediately(true));
                this.image.RemoveCallback(this.OnAvatarClick);

            }

            this.SetPlayer(player);

            this.player.onKingPointsChanged.AddListener(this.OnKingPointsChanged);
            // Resets pointsValue to 0, so the next LateUpdate draws 0 until the player's first
            // king points event arrives.
            OnKingPointsChanged(0);

            InitEmotionDialogHotKey(player);

            // Each handler is removed before being added, so calling SetInfo again on the same
            // panel does not fire it twice. The king points listener is removed from the previous
            // player at the start of SetInfo.
            this.player.onMoraleChanged.RemoveListener(this.OnMoraleChanged);
            this.player.onMoraleChanged.AddListener(this.OnMoraleChanged);
            MW2.Gameplay.Battle.current.gameplay.onPointCatched.RemoveListener(this.OnPointCatched);
            MW2.Gameplay.Battle.current.gameplay.onPointCatched.AddListener(this.OnPointCatched);
            MW2.Gameplay.Battle.current.gameplay.onPointConvertEnd.RemoveListener(this.OnPointConverted);
            MW2.Gameplay.Battle.current.gameplay.onPointConvertEnd.AddListener(this.OnPointConverted);

            this.tipStat.SetColors(this.player.GetBackgroundColor());
            this.ShowTipGlobal();
        }

        /// <summary>
        /// Floors the reported points, for example 3.7 becomes 3; the text itself is only updated
        /// in LateUpdate.
        /// </summary>
        private void OnKingPointsChanged(Single points) {

            this.pointsValue = Mathf.FloorToInt(points);

        }

        /// <summary>
        /// Opens the emotions picker only for a live, local non-bot player outside replay, and only
        /// while no emotion is playing.
        /// </summary>
        public void OnAvatarClick() {

            if(this.player.dead == true) return;

            if(this.emotionLinker.IsVisible() == true) return;
            if(this.player.isLocalNotBot == false) return;
            if(Battle.current.HasMode(Battle.Mode.Replay) == true) return;

            this.emotionsPanel.SetInfo(this.player.heroInfo, false);
            this.emotionsPanel.SetCallbacks(this.OnEmotionClick, this.OnEmotionClose);
            this.emotionsPanelLinker.Show(AppearanceParameters.Default().ReplaceForced(true).ReplaceResetAnimation(true).ReplaceManual(true));

        }

        private void OnEmotionClose() {
            this.emotionsPanelLinker.Hide(AppearanceParameters.Default().ReplaceForced(true).ReplaceManual(true));
        }

        /// <summary>
        /// Sends the chosen emotion index through the player, then closes the picker.
        /// </summary>
        private void OnEmotionClick(Int32 index) {
            player.SendEmotion(index);
            this.OnEmotionClose();
        }

        /// <summary>
        /// Plays one emotion at a time: while the emotion linker is still visible the request is
        /// dropped. The linker is unloaded and pointed at the chosen emotion's view prefab before
        /// Get builds the EmotionView, and index must be within heroInfo.emotions. Playback ends by
        /// hiding the linker, which lets the next emotion play.
        /// </summary>
        public void PlayEmotion(Int32 index) {

            if(this.emotionLinker.IsVisible() == true) {
                return;
            }

            this.emotionLinker.Unload();

            var info = this.heroInfo.emotions[index];
            emotionLinker.prefabNoResource = info.GetView();

            var emotion = emotionLinker.Get<MW2.Gameplay.HUD.EmotionView>();

            this.emotionLinker.Show();

            emotion.Play(this.cornerIndex, info, () => {
                this.emotionLinker.Hide();
            });
        }

        public override void LateUpdate() {

            base.LateUpdate();

            if(this.pointsValue != this.oldPointsValue) {

                this.oldPointsValue = this.pointsValue;
                this.value.SetValue(this.pointsValue);

            }

        }

        /// <summary>
        /// Wires the dialog icon's hot key to the input player whose playerIndex equals the owner's
        /// localIndex: a press opens the picker and a release closes it. Returns quietly for a null
        /// or non-local owner, a missing icon or hot key, or no matching input player.
        /// </summary>
        private void InitEmotionDialogHotKey(Player owner) {

            if(owner == null) return;

            if(owner.isLocalNotBot == false) return;

            if(this.dialogIcon == null) return;

            var hotKeyComponent = this.dialogIcon.GetSubComponent<HotKeyComponent>();
            if(hotKeyComponent == null) return;

            var manager = BaseManager<Manager>.instance;
            var playerInput = manager.playersList.FirstOrDefault(x => x.playerIndex == owner.localIndex);
            if(playerInput == null) return;

            // The input player's mask replaces the index set earlier in SetInfo.
            hotKeyComponent.playerIndex = playerInput.playerMask;
            hotKeyComponent.AddCallback((v, pressed) => {
                if(pressed == true) {
                    this.OnAvatarClick();
                } else {
                    this.OnEmotionClose();
                }
            });
            this.emotionsPanel.SetLocalPLayerIndex(owner.localIndex);
        }
    }
}
