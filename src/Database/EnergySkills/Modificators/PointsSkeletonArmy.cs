/*
 * Spawns neutral skeleton unit groups on every targeted point and animates them into view. When
 * the skill is used, each point gets one group placed on the longest unlocked route leading into
 * it, with its units laid out in lane-by-lane rows and an appear effect started at each unit. The
 * created group ids are stored, and every tick the same scale, alpha and position shift from the
 * four curves are applied to each group that still exists. The effect template is instantiated
 * during loading and destroyed on unload; the group-id list comes from a pool and goes back to it
 * on deactivation.
 */
namespace MW2.Database.EnergySkills.Modificators {

    using System.Linq;
    using ME;
    using MW2.Database.Skills;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Modules.Routes;
    using MW2.Gameplay.Modules.Units;
    using MW2.Gameplay.Modules.VisualEffects;
    using UnityEngine;
    using UnityEngine.Extensions;
    using UnityEngine.UI.Windows;
    using System.Collections.Generic;

    public class PointsSkeletonArmy : SkillPointModificatorInfoBase, IModifiableUnitsCount, ILoadableObject, ILoadableResource, IResourceReference {

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsSkeletonArmy info;

            private bool isVisualEffectsMade = false;
            /// <summary>
            /// Time since the modificator started ticking, held within 0..appearDuration, so the
            /// curves freeze on their last values once the appearance ends.
            /// </summary>
            private float animationTimer = 0f;
            /// <summary>
            /// Unique ids of the groups this modificator created; the list is rented from ListPool
            /// in the constructor and returned in OnDeactivate, which sets it to null.
            /// </summary>
            private List<int> groupIds;

            public Modificator(PointsSkeletonArmy info) : base(info) {

                this.info = info;
                this.groupIds = ListPool<int>.Get();

            }

            public override bool OnDeactivate() {

                // The pooled list is only returned once the base class has accepted deactivation;
                // otherwise the groups keep being animated.
                if (base.OnDeactivate() == false) return false;

                ListPool<int>.Release(this.groupIds);
                this.groupIds = null;

                return true;

            }

            public override ModificatorBase Clone() {

                var modificator = base.Clone() as Modificator;
                if (modificator == null) return null;

                modificator.isVisualEffectsMade = this.isVisualEffectsMade;
                // ToList gives the clone its own list, not one rented from the pool.
                modificator.groupIds = this.groupIds.ToList();

                return modificator;

            }

            protected override bool Use() {

                if (base.Use() == false) return false;

                this.CreateArmies();

                return true;

            }

            public override void AdvanceTick(float deltaTime) {

                base.AdvanceTick(deltaTime);

                this.UpdateArmiesAnimation(deltaTime);

            }

            private void UpdateArmiesAnimation(float deltaTime) {

                this.animationTimer += deltaTime;
                this.animationTimer = Mathf.Clamp(this.animationTimer, 0f, this.info.appearDuration);
                // The timer still advances before this guard, so it keeps running even when no
                // group was created.
                if (this.groupIds == null || this.groupIds.Count == 0) return;

                var scale = PointsSkeletonArmy.EvaluateAnimation(this.info.scaleAnimation, this.animationTimer, this.info.appearDuration);
                var alpha = PointsSkeletonArmy.EvaluateAnimation(this.info.alphaAnimation, this.animationTimer, this.info.appearDuration);
                var posX = PointsSkeletonArmy.EvaluateAnimation(this.info.xAnimation, this.animationTimer, this.info.appearDuration);
                var posY = PointsSkeletonArmy.EvaluateAnimation(this.info.yAnimation, this.animationTimer, this.info.appearDuration);
                // Groups are looked up by id on each tick, so a group that has been removed is
                // skipped rather than touched.
                var units = Battle.current.units;

                for (int i = 0; i < this.groupIds.Count; ++i) {

                    var group = units.FindGroupById(this.groupIds[i]);
                    if (group == null) continue;

                    group.scale = scale;
                    group.alpha = alpha;
                    group.shiftPosition = new Vector2(posX, posY);

                }

            }

            private void CreateArmies() {

                for (int i = 0; i < this.points.Count; ++i) {

                    var pointTo = this.points[i];
                    this.CreateArmy(pointTo);

                }

            }

            private void CreateArmy(PointInfo pointTo) {

                var routes = Battle.current.routes;
                var list = Battle.current.gameplay.points;
                // Ends up as the longest unlocked route from any other point into pointTo; forward
                // keeps the direction FindUnlocked reported for that route.
                MW2.Gameplay.Modules.Routes.Module.Route bestRoute = null;
                bool forward = false;

                for (int i = 0; i < list.Count; ++i) {

                    var pointFrom = list[i];
                    if (pointFrom == pointTo) continue;

                    var route = routes.FindUnlocked(pointFrom, pointTo, out var forwardDirection);
                    if (route == null) continue;

                    // Replaces the current choice only with a strictly longer route, so among
                    // routes of equal length the first one found is kept.
                    if (bestRoute == null || bestRoute.GetLength() < route.GetLength()) {

                        bestRoute = route;
                        forward = forwardDirection;

                    }

                }

                // A point with no unlocked route leading into it gets no army.
                if (bestRoute == null) return;

                var neutral = Battle.current.players.neutral;
                var group = Battle.current.units.CreateGroup(forward, bestRoute, this.info.armyCount, neutral);
                group.isSkeleton = true;
                group.closed = true;
                // The group's stun lasts exactly as long as the appear animation.
                group.stunDuration = this.info.appearDuration;
                this.groupIds.Add(group.uniqueId);
                short lane = 0;
                // The first row starts distanceToPoint short of the route's end, for example a
                // 500-long route with distanceToPoint 120 gives offset 380.
                var offsetDistance = bestRoute.GetLength() - this.info.distanceToPoint;
                var maxIndex = bestRoute.spline.subSplines.Length;

                // Units fill the lanes (sub-splines) side by side, and once every lane has a unit
                // the next row starts rowsOffset further back. With 3 lanes and 80 units this
                // gives 26 full rows and a 27th row holding 2 units.
                for (int i = 0; i < this.info.armyCount; ++i) {

                    group.AddUnit(lane, offsetDistance);
                    if (++lane < maxIndex) continue;
                    lane = 0;
                    offsetDistance -= group.rowsOffset;

                }

                // The effect pool is sized to the group's unit count before any effect is started.
                this.info.appearEffectView.CreatePool(group.count, Battle.current.GetRoot().GetWindow().transform);

                var effectsModule = Battle.current.visualEffects;
                for (var unit = group.units.first; unit != null; unit = unit.next) {

                    unit.Move(0f, 0f, 0f);
                    var visualEffect = effectsModule.StartVisualEffect(this, this.info.appearEffectView, unit.position, this.info.effectDuration, false);
                    visualEffect.position = unit.position;

                }

            }

        }

        public AnimationCurve scaleAnimation;
        public AnimationCurve alphaAnimation;
        public AnimationCurve xAnimation;
        public AnimationCurve yAnimation;

        [ResourceParameters(ResourceBase.ControlType.None)]
        public ResourceAuto appearEffectResource;
        [System.NonSerialized]
        private ResourceAuto tempResource;

        public float distanceToPoint = 120f;
        public int armyCount = 80;
        public float appearDuration = 1f;
        public float effectDuration = 1f;

        /// <summary>
        /// Setting this truncates toward zero, so 80.7 becomes an armyCount of 80.
        /// </summary>
        public float effectUnitsCount { get => this.armyCount; set => this.armyCount = (int)value; }
        public float effectUnitsCountFromValue { get; set; }
        public float effectUnitsCountToValue { get; set; }

        public SkillVisualEffect appearEffectView { get; private set; }

        public PointsSkeletonArmy() : base() {
        }

        public void Validate() {
            
        }

        public ResourceBase GetResource() {

            return this.tempResource;

        }

        /// <summary>
        /// Maps time/duration onto the curve's own key-time range instead of using raw time. For
        /// keys spanning 0..2 with duration 1, time 0.5 gives t 0.5 and then Lerp(0, 2, 0.5) = 1. A
        /// curve with no keys is evaluated at the raw time.
        /// </summary>
        public static float EvaluateAnimation(AnimationCurve animationCurve, float time, float duration) {

            if (animationCurve.length < 1) return animationCurve.Evaluate(time);

            var min = animationCurve.keys[0].time;
            var max = animationCurve.keys[animationCurve.length - 1].time;
            var t = time / duration;
            t = Mathf.Lerp(min, max, t);
            return animationCurve.Evaluate(t);

        }

        public override void OnLoadLate() {

            base.OnLoadLate();

            // The resource reference taken in OnLoad is released after loading finishes; the
            // instantiated copy stays in appearEffectView until OnUnload.
            WindowSystemResources.Unload(this, this.appearEffectResource);

        }

        public override void OnUnload() {

            base.OnUnload();

            if (this.appearEffectView != null) {

                this.appearEffectView.ClearPool();
                Instantiator.Destroy(this.appearEffectView);

            }

            this.appearEffectView = null;

        }

        /// <summary>
        /// Loads appearEffectResource one item at a time and calls base.OnLoad only after the
        /// sequence ends, whether each load succeeds or fails. tempResource is the resource being
        /// loaded while its load runs, and GetResource returns it.
        /// </summary>
        public override void OnLoad(System.Action callback) {

            System.Action callback2 = () => {

                base.OnLoad(callback);

            };

            var index = 0;
            Utilities.CallInSequence(callback2, true, (item, next) => {

                this.tempResource = item;
                ++index;

                WindowSystemResources.LoadRefCounter(this,
                    (SkillVisualEffect asset) => {

                        // Only the first loaded asset becomes the template, and only if none
                        // exists yet. It is instantiated and then kept inactive.
                        if (index == 1 && this.appearEffectView == null) {

                            this.appearEffectView = Instantiator.Instantiate(asset, true);
                            this.appearEffectView.gameObject.SetActive(false);

                        }

                        this.tempResource = null;
                        next?.Invoke();

                    },
                    () => {

                        this.tempResource = null;
                        next?.Invoke();

                    }
                );

            }, this.appearEffectResource);

        }

    }

}
