/*
 * Drives a battle HUD widget made of a progress bar with a numeric label, upgrade arrows, an SOS
 * icon, an animated cloud and optional debug text. SetRoot parents the widget under a HUD root.
 * When the window chain and the battle both exist, it also sets up the HUDItem with two cameras
 * and shows the widget. RecyclePrepare moves the widget back under the view point that SetRoot
 * stored. SetValue calls that are not immediate only store the value, and LateUpdate applies the
 * latest one once per frame. The battle is always read from Battle.current.
 */
namespace MW2.Gameplay.HUD {

    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Windows.Components;

    public class GameplayHUDComponent : ProgressComponent {
        
        public RectTransform content;
        public TextComponent text;
        public Animator animator;

        public HUDItem hudItem;
        public GameObject upgradeContainer;
        public ImageComponent sosImage;
        
        [HeaderAttribute("Gameplay HUD Component")]
        public Vector2 deltaSize = new Vector2(85f, 82f);

        private Transform root;
        private Transform viewPoint;
        private int hudCurrentValue;
        private float maxValue;
        /// <summary>
        /// Set by deferred SetValue calls. Several calls in one frame leave only the last value for
        /// LateUpdate to draw.
        /// </summary>
        private bool updateValueAtLateUpdate;
        private const string CLOUD_RANDOM = "Random";
        private const string CLOUD_TIMER = "Timer";
        /// <summary>
        /// Counts up to 1 second, then wraps to 0, and is passed to the animator as the cloud
        /// timer.
        /// </summary>
        private float animatorTimer;
        
        public bool logVisible = false;
        public bool aiLogVisible = false;
        public Text log;
        public Text debugIndex;

        private Battle battle => Battle.current;

        public void RecyclePrepare() {
            
            this.transform.SetParent(this.viewPoint);
            
        }

        public void SetRoot(Transform viewPoint, Transform root, Battle battle, Vector3 offset) {

            this.root = root;
            this.viewPoint = viewPoint;
            
            this.transform.SetParent(this.root);
            // Scale is reset after reparenting so the widget keeps its size under the new root.
            this.transform.localScale = Vector3.one;
            // If any link in this chain is missing, the widget stays parented but is neither set
            // up nor shown.
            if (this.hudItem == null) return;
            if (this.GetWindow() == null) return;
            if (this.battle == null) return;
            if (this.battle.GetRoot() == null) return;
            if (this.battle.GetRoot().GetWindow() == null) return;
            
            // The HUD item gets this widget's window camera, the battle root window's camera and
            // the caller's offset.
            this.hudItem.InitHUD(this.viewPoint, this.GetWindow().workCamera, this.battle.GetRoot().GetWindow().workCamera, offset);
            this.Show(true);
        }

        public override void OnDeinit(System.Action callback) {
            
            this.hudItem.Reset();
            
            base.OnDeinit(callback);
            
        }

        public void SetScale(float scaleFactor) {
            
            this.content.sizeDelta = this.deltaSize * scaleFactor;
            
        }

        public void SetUpgradeState(bool state) {
            // Showing the arrows needs the ShowUpgradeArrows flag, but hiding them does not, so
            // false hides them even with no battle.
            var upgradeArrowsAllowed = this.battle != null && this.battle.ContainsFlag(BattleFlags.ShowUpgradeArrows);
            if (this.upgradeContainer != null) {
                if (state == false || upgradeArrowsAllowed) {
                    this.upgradeContainer.SetActive(state);
                }
            }
        }

        public void SetSosState(bool showSos) {
            this.sosImage.ShowHide(showSos);
        }

        public void SetOwner(Player player) {
            
        }

        /// <summary>
        /// A deferred call overwrites any pending value. An immediate call draws at once and
        /// cancels the pending update.
        /// </summary>
        public void SetValue(int value, float maxValue, bool immediatly = false) {
            
            if (immediatly == false) {
                
                this.hudCurrentValue = value;
                this.maxValue = maxValue;
                
                this.updateValueAtLateUpdate = true;
                
            } else {
                
                // This is the fill fraction. For example, 30 of 120 gives 0.25, while the label
                // shows the raw 30.
                float val = value / maxValue;
                this.text.SetValue(value);
                this.SetValue(val, false, null);

                this.updateValueAtLateUpdate = false;
                
            }
            
        }

        public override void LateUpdate() {
            base.LateUpdate();

            if (this.updateValueAtLateUpdate) {
                // Uses the immediate path, which also clears the flag, so a stored value is drawn
                // once.
                this.SetValue(this.hudCurrentValue, this.maxValue, true);
            }

            if (this.animator != null) {
                this.animatorTimer += Time.deltaTime;
                if (this.animatorTimer >= 1f) {
                    this.animatorTimer = 0f;
                }
                // A new value from 0 to 4 is sent every frame, because integer Range excludes its
                // upper bound.
                this.animator.SetInteger(CLOUD_RANDOM, UnityEngine.Random.Range(0, 5));
                this.animator.SetFloat(CLOUD_TIMER, this.animatorTimer);
            }
        }

        public void SetLog(string value, string aiValue) {
            
            if (this.log != null) {
                // AI text wins when both flags are set, and with neither flag set the log is
                // hidden.
                if (this.aiLogVisible == true) {
                    this.log.enabled = true;
                    this.log.text = aiValue;
                } else if (this.logVisible == true) {
                    this.log.enabled = true;
                    this.log.text = value;
                } else {
                    this.log.enabled = false;
                }
            }
            
        }

        public void SetEditorLog(string value) {
            if (this.log == null) return;

            // A null or empty value hides the log instead of showing a blank line.
            if (string.IsNullOrEmpty(value) == false) {
                
                this.log.enabled = true;
                this.log.text = value;
                
            } else {
                
                this.log.enabled = false;
                
            }
        }

        public void SetDebugIndex(int index) {
            if (this.debugIndex == null) return;

            this.debugIndex.text = index.ToString();
        }

        public void SetDebugIndexEnabled(bool debugIndexEnabled) {
            
            this.debugIndex.enabled = debugIndexEnabled;
            
        }

    }

}
