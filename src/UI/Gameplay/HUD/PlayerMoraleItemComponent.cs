/*
 * Shows one morale slot as either a partial fill bar or a finished star, with sprites swapped by
 * mode. Awake saves the fill and star sprites set up in the scene, and LateUpdate reapplies
 * sprites only when mode differs from the last applied one. SetValue, called by the owning morale
 * row, moves the fill amount, switches between the fill and star containers, and reports whether a
 * star was gained or lost.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.Flow;
using MW2.UI.Components;

namespace MW2.UI.Gameplay.HUD {

    public class PlayerMoraleItemComponent : WindowComponent {

        public enum Mode {

            Normal,
            Ice,
            Gold

        }

        [Header("Player Morale Item Component")]
        public Image fill;
        public WindowComponent fillContainer;
        public WindowComponent starContainer;

        public Sprite iceFill;
        public Sprite iceStar;
        public Sprite goldStar;

        private Sprite fillSource;
        private Sprite starSource;

        public Mode mode;
        private Mode prevMode;

        /// <summary>
        /// Gold keeps the original fill sprite and changes only the star; Ice replaces both.
        /// </summary>
        private Sprite GetFillSprite() {

            switch (this.mode) {

                case Mode.Normal:
                case Mode.Gold:
                    return this.fillSource;
                case Mode.Ice:
                    return this.iceFill;

            }

            return null;

        }

        private Sprite GetStarSprite() {

            switch (this.mode) {

                case Mode.Normal:
                    return this.starSource;
                case Mode.Ice:
                    return this.iceStar;
                case Mode.Gold:
                    return this.goldStar;

            }

            return null;

        }

        /// <summary>
        /// Caches the sprites present at start so that Normal mode can restore them after an Ice or
        /// Gold period.
        /// </summary>
        private void Awake() {

            this.fillSource = this.fill.sprite;
            this.starSource = this.starContainer.GetComponent<UnityEngine.UI.Image>().sprite;

        }

        private void LateUpdate() {

            this.CheckMode();

        }

        /// <summary>
        /// prevMode starts at Normal, so the first switch to Normal applies nothing and the scene
        /// sprites stay. The fill sprite goes on every Image directly under fillContainer, and the
        /// star sprite on every Image directly under this component; children without an Image are
        /// skipped.
        /// </summary>
        private void CheckMode() {

            if (this.mode == this.prevMode) return;
            this.prevMode = this.mode;

            var imageComponentCount = this.fillContainer.transform.childCount;
            var fillSprite = this.GetFillSprite();
            for (int i = 0; i < imageComponentCount; ++i) {

                var child = this.fillContainer.transform.GetChild(i);
                var image = child.GetComponent<Image>();
                if (image == null) continue;
                image.sprite = fillSprite;

            }

            var starSprite = this.GetStarSprite();
            var count = this.transform.childCount;
            for (int i = 0; i < count; ++i) {

                var child = this.transform.GetChild(i);
                var image = child.GetComponent<Image>();
                if (image == null) continue;
                image.sprite = starSprite;

            }

        }

        /// <summary>
        /// Returns true only when a value of 1 or more fills a slot that was below full. For a
        /// value under 1, starOff is set when the slot was full before, so 1 followed by 0.5
        /// reports a lost star. Values above 1 still set a fill of exactly 1.
        /// </summary>
        public bool SetValue(float value, out bool starOff, bool immediately = false) {

            starOff = false;
            if (value >= 1f) {

                var changed = this.fill.fillAmount < 1f;
                this.fill.fillAmount = 1f;
                this.ShowStar(immediately);
                if (changed == true) {

                    return true;

                }

            } else {

                if (this.fill.fillAmount >= 1f) starOff = true;
                this.fill.fillAmount = value;
                this.ShowFill(immediately);

            }

            return false;

        }

        /// <summary>
        /// With immediately set, Show is followed by SetOutState, and the star container hides with
        /// the immediate flag. Otherwise both change through their normal show and hide.
        /// </summary>
        public void ShowFill(bool immediately = false) {

            if (immediately == true) {
                this.fillContainer.Show();
                this.fillContainer.SetOutState();
            } else {
                this.fillContainer.Show();
            }
            this.starContainer.Hide(immediately);

        }

        public void ShowStar(bool immediately = false) {

            this.fillContainer.Hide(immediately);
            if (immediately == true) {
                this.starContainer.Show();
                this.starContainer.SetOutState();
            } else {
                this.starContainer.Show();
            }

        }

    }

}
