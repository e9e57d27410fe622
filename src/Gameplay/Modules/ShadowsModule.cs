namespace MW2.Gameplay.Modules {

    using System;
    using System.Collections.Generic;
    using MW2.Gameplay.Scene.Shadows;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// The map's light: the angle shadows fall at and their length, from the map's ShadowsInfo.
    /// Shadow views added here are turned and stretched to match.
    /// </summary>
    [Serializable]
    public class ShadowsModule : ModuleBase {

        /// <summary>
        /// Used when the map has no ShadowsInfo: light from straight behind, shadows at unit
        /// length.
        /// </summary>
        private const float DEFAULT_LIGHT_ANGLE = 180f;
        private const float DEFAULT_SHADOW_SIZE = 1f;

        [NonSerialized] private readonly List<UIShadow> shadows = new List<UIShadow>();
        private float lightAngle = DEFAULT_LIGHT_ANGLE;
        private float shadowSize = DEFAULT_SHADOW_SIZE;

        public ShadowsModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public override void OnLoadBegin(Action callback) {

            // A map without a shadows asset keeps the defaults.
            var preferences = this.battle.map.preferences;
            var info = preferences.shadowsInfoResource == null ? null : preferences.shadowsInfo;
            if (info != null) {

                this.lightAngle = info.lightAngle;
                this.shadowSize = info.shadowSize;

            }

            base.OnLoadBegin(callback);

        }

        public float GetLightAngle() {

            return this.lightAngle;

        }

        public float GetShadowSize() {

            return this.shadowSize;

        }

        public void Add(UIShadow shadow) {

            this.shadows.Add(shadow);
            shadow.Apply(this.lightAngle, this.shadowSize);

        }

        public override void OnUnload(Action callback) {

            this.shadows.Clear();

            base.OnUnload(callback);

        }

    }

}
