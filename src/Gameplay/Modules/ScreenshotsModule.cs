namespace MW2.Gameplay.Modules {

    using System;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine;

    /// <summary>
    /// Keeps a preview picture of the running battle: the screen is captured when the battle
    /// starts and then every CAPTURE_PERIOD seconds, so after the match the last picture still
    /// shows the battlefield rather than the results window.
    /// </summary>
    [Serializable]
    public class ScreenshotsModule : ModuleBase {

        private const float CAPTURE_PERIOD = 30f;

        [NonSerialized] private byte[] screenshot;
        private float timer;

        public ScreenshotsModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public override void OnBattleStarted() {

            base.OnBattleStarted();

            this.Capture();

        }

        public override void Update(float deltaTime) {

            base.Update(deltaTime);

            if (this.battle.status != Battle.Status.Started) return;

            this.timer += deltaTime;
            if (this.timer < CAPTURE_PERIOD) return;

            this.Capture();

        }

        /// <summary>
        /// The last capture as PNG bytes; captured now if none was taken yet.
        /// </summary>
        public byte[] GetScreenshot() {

            if (this.screenshot == null) this.Capture();
            return this.screenshot;

        }

        public override void OnUnload(Action callback) {

            this.screenshot = null;

            base.OnUnload(callback);

        }

        private void Capture() {

            this.timer = 0f;

            var texture = ScreenCapture.CaptureScreenshotAsTexture();
            if (texture == null) return;

            this.screenshot = texture.EncodeToPNG();
            UnityEngine.Object.Destroy(texture);

        }

    }

}
