namespace MW2.Gameplay.Modules {

    using System;
    using MW2.Database.Managers;
    using MW2.Gameplay.Scene;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine;
    using UnityEngine.Extensions;

    /// <summary>
    /// Death puffs for units and buildings' losses that no graveyard takes: one particle of the
    /// owner's death colour per soul, drifting along the dying unit's last step. The scatter comes
    /// from the environment's state random, so it repeats in replays.
    /// </summary>
    [Serializable]
    public class DeathsModule : ModuleBase {

        /// <summary>
        /// Seconds a puff lives, and the speed of its drift per unit of last-step length.
        /// </summary>
        private const float LIFETIME = 1f;
        private const float DRIFT = 10f;
        private const float SCATTER = 20f;

        [NonSerialized] private ParticleSystem particles;

        public DeathsModule(Battle battle, GameplayComponent root) : base(battle, root) {
        }

        public override void OnLoadEnd() {

            base.OnLoadEnd();

            var source = DatabaseManager.GetSource<ParticleSystem>(db => db.deathSource);
            if (source == null) return;

            this.particles = source.Spawn();
            // Stopped, so it only shows what Emit puts out.
            this.particles.Stop(true);
            this.particles.SetParent(this.root, true, true);

        }

        public void RegisterBuildingSoul(Vector2 position, Player owner, Vector2 direction = default) {

            this.Emit(position, owner, direction);

        }

        public void RegisterSpaceAreaSoul(Vector2 position, Player owner, Vector2 direction, UnitSoulDrawer.EffectType effectType) {

            this.Emit(position, owner, direction);

        }

        private void Emit(Vector2 position, Player owner, Vector2 direction) {

            // Drawn before the checks, so the state random advances the same with or without views.
            var scatter = Random.InsideUnitCircle(this.battle.environment.deathModuleRandom) * SCATTER;
            if (this.particles == null || owner == null) return;

            var emitParams = new ParticleSystem.EmitParams {
                position = position + scatter,
                velocity = direction * DRIFT,
                startSize = this.battle.parameters.units.unitSize,
                startLifetime = LIFETIME,
                startColor = owner.GetDeathColor()
            };
            this.particles.Emit(emitParams, 1);

        }

        public override void OnUnload(Action callback) {

            if (this.particles != null) this.particles.Recycle();
            this.particles = null;

            base.OnUnload(callback);

        }

    }

}
