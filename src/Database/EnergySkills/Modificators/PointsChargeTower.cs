/*
 * Kills the units within range of a kill filter around a position and plays a pooled explosion
 * effect there. OnLoad loads the effect resource, publishing it through GetResource while loading,
 * and instantiates a hidden copy once. OnLoadLate releases the resource, and OnUnload clears the
 * pool and destroys the copy. Each tick the modificator asks for a pool of one for that copy. The
 * three effect-force properties read and write the filter's start range.
 */
using MW2.Database.Skills;
using MW2.Gameplay;
using static MW2.Gameplay.Modules.TowersModule;
using UnityEngine;
using UnityEngine.Extensions;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Modules.VisualEffects;
using MW2.Gameplay.Scene;
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills.Modificators {

    public class PointsChargeTower : SkillPointModificatorInfoBase, ILoadableResource, IModifiableEffectForce, IBulletExplodeHandler {

        [Header("Explosion")]
        public Filters.SkillFilterBase killFilter;

        public BulletView bulletViewSource;

        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto explosionEffectResource;
        public SkillVisualEffect explosionEffectView { get; private set; }

        private ResourceAuto tempResource;

        /// <summary>
        /// The projectile view is the configured bullet view.
        /// </summary>
        public BulletView projectileViewSource => this.bulletViewSource;

        public override ModificatorBase Create() {

            return new Modificator(this);
        }

        public void Explode(Vector2 position, Player owner) {

            if (this.killFilter == null) return;

            var groups = Battle.current.units.groups;
            // Walks every group in the battle and each unit in it as linked lists.
            for (var group = groups.first; group != null; group = group.next) {

                var unit = group.units.first;
                while (unit != null) {

                    var item = unit;
                    // The next unit is read before Kill, so the walk does not depend on the killed
                    // unit's links.
                    unit = unit.next;

                    if (this.killFilter.InRange(item.position, position) == false) continue;

                    item.Kill(PlayerStatistic.Key.UnitsKilledByPlayerSkills);
                }

            }

            // The effect plays even when no unit was in range.
            this.StartExplosionEffect(position, owner);
        }

        private void StartExplosionEffect(Vector2 position, Player owner) {

            if (this.explosionEffectView == null) return;

            var visualEffectsModule = Battle.current.visualEffects;
            visualEffectsModule.StartVisualEffect(owner, this.explosionEffectView, position);
        }
        
        public void CreatePool() {

            var worldTransform = Battle.current.GetRoot().GetWindow().transform;
            // A pool of one effect instance is created under the battle root window's transform.
            this.explosionEffectView.CreatePool(1, worldTransform);
        }

        public override void OnLoad(System.Action callback) {

            var index = 0;
            // Loads each listed resource in turn, here only explosionEffectResource, and the outer
            // lambda passes the final callback to the base load.
            ME.Utilities.CallInSequence(() => base.OnLoad(callback), true, (item, itemCallback) => {

                // Stored so GetResource returns this item while LoadRefCounter loads it for this
                // object.
                this.tempResource = item;

                ++index;
                WindowSystemResources.LoadRefCounter<SkillVisualEffect>(this, asset => {

                    // Only the first loaded item is instantiated; index counts items as they start
                    // loading.
                    if (index != 1) {

                    } else {

                        // A copy made by an earlier load is kept, and the new one is created
                        // inactive so it stays hidden until the effect module starts it.
                        if (this.explosionEffectView == null) {

                            this.explosionEffectView = Instantiator.Instantiate(asset, true);
                            this.explosionEffectView.gameObject.SetActive(false);

                        }

                    }

                    this.tempResource = null;
                
                    if (itemCallback != null) itemCallback.Invoke();
                    
                }, () => {

                    // On failure the temporary resource is cleared and the sequence still
                    // advances, so loading always completes.
                    this.tempResource = null;

                    if (itemCallback != null) itemCallback.Invoke();

                }, true);

            }, this.explosionEffectResource);


        }

        public override void OnUnload() {
        
            base.OnUnload();
        
            if (this.explosionEffectView != null) {

                // The pool is cleared before the copy it is built on is destroyed.
                this.explosionEffectView.ClearPool();
                Instantiator.Destroy(this.explosionEffectView);

            }
            this.explosionEffectView = null;

        }

        public override void OnLoadLate() {
            
            base.OnLoadLate();
        
            // Once loading is finished, the loaded resource is released through
            // WindowSystemResources.
            WindowSystemResources.Unload(this, this.explosionEffectResource, false);
        }

        public void Validate() {

        }

        public ResourceBase GetResource() {

            return this.tempResource;

        }

        /// <summary>
        /// All three force properties share killFilter.startRange, so setting any one of them sets
        /// all three.
        /// </summary>
        public float effectForce {
            get => this.killFilter.startRange;
            set => this.killFilter.startRange = value;
        }

        public float effectForceFromValue {
            get => this.killFilter.startRange;
            set => this.killFilter.startRange = value;
        }

        public float effectForceToValue {
            get => this.killFilter.startRange;
            set => this.killFilter.startRange = value;
        }

        public new class Modificator : PointsModificatorBase {

            public readonly PointsChargeTower info;

            public Modificator(PointsChargeTower info) : base(info) {

                this.info = info;
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);

                // Requested on every tick.
                this.info.CreatePool();
            }

        }

    }

}
