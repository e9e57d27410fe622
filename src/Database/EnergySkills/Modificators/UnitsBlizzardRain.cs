/*
 * Drops a timed rain of projectiles around the skill's target position and kills units where each
 * one lands. The info object holds the tuning, the filters and a shared effect view, which OnLoad
 * spawns once and OnUnload destroys. Modificator.Init sizes the firing interval from the skill's
 * timeout and creates the view's pool. On each AdvanceTick it first fires at most one new bullet,
 * which adds a pending projectile and starts its visual effect. It then counts down pending
 * projectiles, and when a timer runs out it kills units at matching points and loose units around
 * the landing spot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C5;
using ME;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsBlizzardRain : SkillPlaceHolderModificatorInfoBase, ILoadableObject, ILoadableResource, IResourceReference, IModifiableEffectRange, IModifiableUnitsCount, IModifiableItemsCount, IModifiableSpecialVisualEffect, IModifiableEffectPositions {

        /// <summary>
        /// Selects the points hit by each landing. ExplodePoints uses it only when it is a
        /// SkillPointsFilter, and effectRange reads it only when it is a SkillPointsFilterBase.
        /// </summary>
        public SkillFilterBase pointsFilter;
        /// <summary>
        /// Selects the loose units hit by each landing; it is used only when it is a
        /// SkillUnitsFilter.
        /// </summary>
        public SkillFilterBase unitsFilter;
        /// <summary>
        /// Units removed from each hit point per landing. It is truncated to int when applied, so
        /// 2.7 kills 2.
        /// </summary>
        public float pointKillPerBullet;
        /// <summary>
        /// Total bullets one activation fires; Init also uses it to work out the firing interval.
        /// </summary>
        public int bulletsCount;
        /// <summary>
        /// Seconds between a bullet's visual start and its landing. Init also subtracts it from the
        /// timeout before computing the interval.
        /// </summary>
        public float dropTime;

        /// <summary>
        /// Visual effect asset: OnLoad spawns one view from it and OnLoadLate releases the
        /// reference.
        /// </summary>
        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto blizzardEffectResource;
        /// <summary>
        /// Set only while the effect resource is loading, so GetResource can report it. Both the
        /// success and the failure callbacks clear it.
        /// </summary>
        [NonSerialized]
        private ResourceAuto tempResource;

        /// <summary>
        /// Offsets added to the skill's mouse position; each Modificator walks them in its own
        /// shuffled order.
        /// </summary>
        public Vector2[] explosionPositions;

        public SkillVisualEffect blizzardEffectView { get; private set; }

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        /// <summary>
        /// Creates a pool of one effect instance under the current battle window. OnLoad must
        /// already have spawned blizzardEffectView.
        /// </summary>
        public void CreatePool() {
            var parent = MW2.Gameplay.Battle.current.GetRoot().GetWindow().transform;

            this.blizzardEffectView.CreatePool(1, parent);
        }

        #region ILoadableObject
        /// <summary>
        /// Loads the effect resource as a step sequence. base.OnLoad receives the callback only
        /// after the sequence finishes, whether the load succeeded or failed.
        /// </summary>
        public override void OnLoad(Action callback) {

            Action step1 = () => {
                base.OnLoad(callback);
            };

            int index = 0;
            step1.CallInSequence(true, new Action<ResourceAuto, Action>((item, stepCallback) => {

                this.tempResource = item;
                ++index;
                WindowSystemResources.LoadRefCounter<SkillVisualEffect>(this, asset => {

                    // index counts the resources handed to the sequence. Only the first one spawns
                    // the view, and the null check keeps an existing view from being replaced.
                    if (index != 1) {

                        // skip all effects except first

                    } else {

                        // first - spawn
                        if (this.blizzardEffectView == null) {
                            this.blizzardEffectView = Instantiator.Instantiate(asset);
                            // The spawned view starts inactive, and CreatePool later builds the
                            // pool from it.
                            this.blizzardEffectView.gameObject.SetActive(false);
                        }

                    }

                    this.tempResource = null;
                    stepCallback?.Invoke();

                }, () => {

                    // The failure path also clears tempResource and continues the sequence, so
                    // base.OnLoad still runs.
                    this.tempResource = null;
                    stepCallback?.Invoke();

                }, async: true);

            }), this.blizzardEffectResource);

        }

        /// <summary>
        /// Clears the pool and destroys the spawned view. The reference is then nulled so that a
        /// later OnLoad spawns a fresh one.
        /// </summary>
        public override void OnUnload() {

            base.OnUnload();

            if (this.blizzardEffectView != null) {
                this.blizzardEffectView.ClearPool();
                Instantiator.Destroy(this.blizzardEffectView);
            }

            this.blizzardEffectView = null;
            
        }

        public override void OnLoadLate() {
            base.OnLoadLate();

            // Releases the resource reference once loading is done; the spawned view stays until
            // OnUnload.
            WindowSystemResources.Unload(this, this.blizzardEffectResource);
        }

        public void Validate() {
        }

        public ResourceBase GetResource() {
            return this.tempResource;
        }
        #endregion

        #region IModifiableEffectRange
        /// <summary>
        /// Reads the range from the points filter only, returning 0 when it is not a
        /// SkillPointsFilterBase. Writes go to both filters, so the two stay in step when modified.
        /// </summary>
        public float effectRange {

            get {

                var pointsFilter = this.pointsFilter as SkillPointsFilterBase;
                if (pointsFilter != null) {
                    return pointsFilter.inRange;
                }
                        
                return 0f;

            }

            set {

                var pointsFilter = this.pointsFilter as SkillPointsFilterBase;
                if (pointsFilter != null) {
                    pointsFilter.inRange = value;
                }
                
                var unitsFilter = this.unitsFilter as SkillUnitsFilter;
                if (unitsFilter != null) {
                    unitsFilter.inRange = value;
                }

            }

        }
        #endregion

        #region IModifiableUnitsCount
        public float effectUnitsCount {

            get {

                return this.pointKillPerBullet;

            }

            set {

                this.pointKillPerBullet = value;

            }

        }

        public float effectUnitsCountFromValue { get; set; }

        public float effectUnitsCountToValue { get; set; }
        #endregion

        #region IModifiableItemsCount
        /// <summary>
        /// Setting truncates, so 5.9 becomes 5 bullets.
        /// </summary>
        public float itemsCount { 
            get => this.bulletsCount; 
            set => this.bulletsCount = (int)value; 
        }
        #endregion

        #region IModifiableSpecialVisualEffect
        public ResourceAuto specialEffectResource { 
            get => this.blizzardEffectResource; 
            set => this.blizzardEffectResource = value; 
        }
        #endregion

        #region IModifiableEffectPositions
        public Vector2[] modifiablePositions { 
            get => this.explosionPositions; 
            set => this.explosionPositions = value; 
        }
        #endregion

        /// <summary>
        /// Per-activation state: remaining bullets, the firing interval, the countdown to the next
        /// shot, pending projectiles and this activation's order of positions.
        /// </summary>
        public class Modificator : ModificatorBase {

            private readonly UnitsBlizzardRain info;
            private List<BlizzardProjectile> projectiles = new List<BlizzardProjectile>();
            private int bulletsLeft;
            private float bulletCooldown;
            private float shotTimer;
            private List<Vector2> explosionPositions;

            public Modificator(UnitsBlizzardRain info) : base(info) {

                this.info = info;

                // Seeded from the battle tick plus one, so the same tick gives the same order.
                // Each pass picks a random remaining position, appends it and removes it, giving a
                // shuffle without repeats. For example, with A, B, C, picks of 1, 0, 0 give B, A,
                // C.
                C5Random random = new C5Random(Battle.current.GetTick() + 1);
                List<Vector2> lstExplosionPositions = this.info.explosionPositions.ToList();
                this.explosionPositions = new List<Vector2>();
                for (int i = 0, cnt = lstExplosionPositions.Count; i < cnt; i++) {
                    var item = MW2.Gameplay.Modules.Random.GetInt(0, lstExplosionPositions.Count, random);
                    this.explosionPositions.Add(lstExplosionPositions[item]);
                    lstExplosionPositions.RemoveAt(item);
                }

            }

            /// <summary>
            /// Without deactivate conditions nothing is set here, so bulletsLeft stays 0 and no
            /// bullet fires; the pool is also created only in that branch.
            /// </summary>
            public override void Init(SkillElement skillElement) {

                base.Init(skillElement);
                
                if (this.skillElement.deactivateConditions != null) {
                    var timeoutConditions = this.skillElement.deactivateConditions.OfType<Conditions.SkillModificatorConditionTimeout.Condition>();
                    if (timeoutConditions.Any()) {
                        // The time left after the last drop is split into bulletsCount + 1 gaps. A
                        // 10 s timeout, 1 s dropTime and 8 bullets give 9 / 9 = 1 s. With no
                        // timeout condition the interval stays 0.
                        float time = timeoutConditions.Min(x => x.info.time) - this.info.dropTime;
                        this.bulletCooldown = time / (this.info.bulletsCount + 1);
                    }
                
                    this.bulletsLeft = this.info.bulletsCount;
                    // With the numbers above the timer starts at 0, so the first tick only counts
                    // it down and the next tick fires.
                    this.shotTimer = this.bulletCooldown - this.info.dropTime;

                    this.info.CreatePool();
                }

            }

            /// <summary>
            /// Copies the counters and builds new lists of projectiles and positions, so advancing
            /// the copy leaves this instance's pending projectiles unchanged.
            /// </summary>
            public override ModificatorBase Clone() {

                var copy = base.Clone() as Modificator;
                if (copy == null) return null;

                copy.bulletsLeft = this.bulletsLeft;
                copy.shotTimer = this.shotTimer;
                copy.bulletCooldown = this.bulletCooldown;
                copy.projectiles = this.projectiles.Select(x => x.Clone()).ToList();
                copy.explosionPositions = this.explosionPositions.ToList();
                return copy;

            }

            public override void AdvanceTick(float deltaTime) {

                // Shooting runs before the countdown, so a bullet added this tick already loses
                // deltaTime in the same tick.
                this.UpdateShotTimer(deltaTime);

                this.UpdateProjectileTimers(deltaTime);

                base.AdvanceTick(deltaTime);

            }

            /// <summary>
            /// Fires at most one bullet per tick, once the countdown drops below zero.
            /// </summary>
            private void UpdateShotTimer(float deltaTime) {

                if (this.bulletsLeft <= 0) return;

                if (this.shotTimer < 0f) {

                    if (this.bulletCooldown > 0f) {
                        // Wraps a negative timer back into [0, interval). For -0.3 with an
                        // interval of 1, Floor(-0.3) is -1, so the timer becomes 0.7 before this
                        // tick's deltaTime is taken off. With an interval of 0 the wrap is
                        // skipped, and a bullet fires on every tick until none are left.
                        this.shotTimer -= Mathf.Floor(this.shotTimer / this.bulletCooldown) * this.bulletCooldown;
                    }

                    this.Shot();

                    // Decremented after Shot, so Shot sees the first bullet as index 0.
                    this.bulletsLeft--;

                }

                this.shotTimer -= deltaTime;

            }

            private void UpdateProjectileTimers(float deltaTime) {

                // Explosions run in index order, and removal waits for one RemoveAll afterwards,
                // so no entry is skipped by removing during the loop.
                bool exploded = false;

                for (int i = 0; i < this.projectiles.Count; i++) {

                    BlizzardProjectile projectile = this.projectiles[i];
                    projectile.timer -= deltaTime;

                    if (projectile.timer > 0f) continue;

                    exploded = true;
                    this.Explode(projectile.position);

                }

                if (exploded) {
                    this.projectiles.RemoveAll(x => x.timer <= 0f);
                }
            }
            
            private void Shot() {

                if (this.info.explosionPositions == null || this.explosionPositions.Count == 0) return;

                // The bullets already fired give the index, wrapped by the position count. With 8
                // bullets and 3 positions, the bullets use shuffled positions 0, 1, 2, 0, 1, 2, 0,
                // 1.
                int num = this.info.bulletsCount - this.bulletsLeft;
                num %= this.info.explosionPositions.Length;

                // Positions are offsets from the skill's mouse position, so the pattern follows
                // where the skill was cast.
                Vector2 position = this.explosionPositions[num] + this.skillElement.mousePosition;

                // The landing waits dropTime, while the effect plays at the same spot.
                this.projectiles.Add(new BlizzardProjectile { position = position, timer = this.info.dropTime });

                Battle.current.visualEffects.StartVisualEffect(this, this.info.blizzardEffectView, position);

            }
            
            /// <summary>
            /// Hits points first and then units, both at the same landing spot.
            /// </summary>
            private void Explode(Vector2 position) {

                this.ExplodePoints(position);
                this.ExplodeUnits(position);

            }

            private void ExplodePoints(Vector2 position) {
                
                var pointFilter = this.info.pointsFilter as SkillPointsFilter;
                if (pointFilter == null) return;

                var points = pointFilter.GetPoints(this.owner, position, null);
                if (points == null) return;

                for (int i = 0; i < points.Count; i++) {
                    var pointInfo = points[i] as PointInfo;
                    if (pointInfo == null) continue;
                    pointInfo.KillUnits(this.owner, (int)this.info.pointKillPerBullet, PlayerStatistic.Key.UnitsDeadBySkills);
                }

            }

            private void ExplodeUnits(Vector2 position) {

                var unitsFilter = this.info.unitsFilter as SkillUnitsFilter;
                if (unitsFilter == null) return;

                // Only units that Kill reports as killed add to the battle's affected-units count.
                var units = unitsFilter.GetUnits(this.owner, position, 0f, 0f, false, 0f);

                for (int i = 0; i < units.Count; i++) {

                    var unit = units[i] as Unit;
                    if (unit == null) continue;

                    if (unit.Kill(PlayerStatistic.Key.UnitsDeadBySkills) == false) continue;

                    Battle.current.skills.AddAffectedUnitsCount(1);

                }

            }

            /// <summary>
            /// A pending landing: its countdown in seconds and its world position. Clone gives an
            /// independent copy for Modificator.Clone.
            /// </summary>
            private class BlizzardProjectile {

                public float timer;
                public Vector2 position;

                public BlizzardProjectile Clone() {

                    var projectile = new BlizzardProjectile();
                    projectile.timer = this.timer;
                    projectile.position = this.position;

                    return projectile;
                }
            }

        }

    }

}
