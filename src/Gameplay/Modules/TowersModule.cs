/*
 * Runs the tower side of a battle: it draws each tower's range as a rotating ring of particles,
 * flies bullets along ballistic arcs, and picks targets for idle towers. AdvanceTick moves every
 * BulletItem and drops finished ones. It then lets each tower point and each custom tower pick a
 * target, and finally clears every unit's blind-spot flag. Update redraws the rings of the four
 * Level objects, each with its own particle system, using the module's alpha. OnLoadBegin creates
 * the bullet pools and OnUnload releases them. Custom tower ids live in the battle state's Values,
 * so RestoreState can rebuild the customTowers list from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ME;
using UnityEngine.Extensions;

using Object = UnityEngine.Object;
using Time = UnityEngine.Time;
using Vector2 = UnityEngine.Vector2;
using Math = MW2.Math;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Database.Bullets;
using MW2.Database.EnergySkills;
using MW2.Database.EnergySkills.Filters;
using MW2.Extensions;
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay.Modules.Units;

using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.DestructibleObjects;
using MW2.Gameplay.Scene;
using MW2.UI.Gameplay.Gameplay;

namespace MW2.Gameplay.Modules
{
    [Serializable]
    public class TowersModule : ModuleBase
    {

        #region Values

        /// <summary>
        /// Tower data kept inside the battle state; customTowerIds holds the customId of each entry
        /// in customTowers, in the same order they were added.
        /// </summary>
        public class Values : ValuesBase
        {
            public List<int> customTowerIds = new List<int>();

            public void CopyFrom(Values other)
            {
                // ToList makes a new list, so later Add or Remove calls on this instance leave the
                // source's list untouched.
                this.customTowerIds = other.customTowerIds.ToList();
            }
        }

        /// <summary>
        /// One tower's range drawn as an ellipse of particles inside a Level's shared array. It
        /// refers to its point by index rather than holding the object, and its radii grow from
        /// zero each time Init runs.
        /// </summary>
        [Serializable]
        public class Range
        {
            public Vector2 position;

            public float rangeX;
            public float rangeY;

            /// <summary>
            /// Rotation offset passed to the ellipse layout; it grows by deltaTime * speed each
            /// Update and is reset to 0 once it reaches 360.
            /// </summary>
            private float startAngle;

            /// <summary>
            /// Current value of the grow tween, going from 0 to 1; the radii are the ranges
            /// multiplied by it.
            /// </summary>
            private float currentScale;
            public Vector3 rotationAxis;

            private Color32 color;
            private bool   draw;

            /// <summary>
            /// Fully transparent colour, used to hide particles that must not show.
            /// </summary>
            private readonly Color32 NO_DRAW = new Color32(0, 0, 0, 0);

            private float radiusX;
            private float radiusY;

            /// <summary>
            /// Index of the point this ring belongs to; -1 means no point is set.
            /// </summary>
            public int   pointId = -1;
            public float speed   = 5f;

            public Range(PointInfo point, Vector2 position, float rangeX, float rangeY)
            {
                WeakReferenceInfo.Register(this);

                this.Init(point, position, rangeX, rangeY);
            }

            /// <summary>
            /// Resolved through the current battle's gameplay on every read, so the ring follows
            /// whatever point the index names now. The setter stores -1 for null.
            /// </summary>
            public PointInfo point
            {
                get { return Battle.current.gameplay.GetPointInfo(this.pointId); }
                set
                {
                    if (value == null)
                    {
                        this.pointId = -1;
                        return;
                    }

                    this.pointId = value.index;
                }
            }

            public void Init(PointInfo point, Vector2 position, float rangeX, float rangeY)
            {
                this.point = point;

                this.position = position;
                this.rangeX   = rangeX * 1f;
                this.rangeY   = rangeY * 1f;

                this.rotationAxis = new Vector3(1f, 0, 0);
                // A zero or negative rangeX turns drawing off, so Update hides this ring's
                // particles instead of laying them out.
                this.draw         = this.rangeX > 0f;

                // Old tweens are removed first, so calling Init again restarts the grow animation
                // instead of running two tweens on the same radii.
                TweenerGlobal.instance.removeTweens(this);
                // Over 0.5 s the value goes from 0 to 1 with a bouncing ease, and each step
                // rescales the radii. For example, rangeX 200 at value 0.5 gives radiusX 100. The
                // tween is tagged with the battle as well as this range.
                TweenerGlobal.instance.addTween(this, 0.5f, 0f, 1f)
                             .tag(this, Battle.current)
                             .ease(ME.Ease.OutBounce)
                             .onUpdate((TowersModule.Range obj, float value) =>
                                       {
                                           this.currentScale = value;

                                           this.radiusX = this.rangeX * this.currentScale;
                                           this.radiusY = this.rangeY * this.currentScale;
                                       });
            }

            /// <summary>
            /// Makes the block [startIndex, startIndex + count) transparent; Level.Add uses it on a
            /// newly emitted ring before its first layout.
            /// </summary>
            public void SetNoDraw(ref ParticleSystem.Particle[] particles, int startIndex, int count)
            {
                var endIndex = startIndex + count;
                for (var i = startIndex; i < endIndex; i++)
                {
                    particles[i].startColor = this.NO_DRAW;
                }
            }

            /// <summary>
            /// Fills this range's block of count particles in the shared array. If the point no
            /// longer resolves, it returns early and the block keeps its previous values.
            /// </summary>
            public void Update(float deltaTime, float alpha, ref ParticleSystem.Particle[] particles, int startIndex, int count)
            {
                if (this.point == null)
                {
                    return;
                }

                if (this.draw == false)
                {
                    var lastIndex = startIndex + count;
                    for (var i = startIndex; i < lastIndex; i++)
                    {
                        particles[i].startColor = this.NO_DRAW;
                    }
                    return;
                }

                this.color   = this.point.GetOwner().GetBackgroundColor();
                // Alpha from 0 to 1 is mapped to a byte; for example, 0.5 gives 127.5, which the
                // cast truncates to 127.
                this.color.a = (byte)(alpha * 255f);
                this.startAngle += deltaTime * this.speed;
                if (this.startAngle >= 360f)
                {
                    this.startAngle = 0f;
                }

                // Positions are computed in gameplay units and then multiplied by the root's
                // gameplay scale; every particle takes the world's ortho angle as its rotation.
                var towers       = Battle.current.towers;
                var gameplayScale      = towers.root.GetGameplayScale();
                var worldAngle          = towers.battle.parameters.world.orthoAngle;
                var gameplayPoints      = Battle.current.gameplay.towers;
                var gameplayPointsCount = gameplayPoints.Count;

                var orderInCircle = 0;
                var endIndex      = startIndex + count;
                for (var i = startIndex; i < endIndex; i++)
                {
                    var particle = particles[i];

                    // The particle's slot index orderInCircle out of count is passed, with a full
                    // 360 and the rotating startAngle, to Math.ArrangeByEllipse around the ring's
                    // centre.
                    var circlePosition = Math.ArrangeByEllipse(this.position, orderInCircle, count, 360f, this.radiusX, this.radiusY, this.startAngle);
                    particle.position = circlePosition * gameplayScale;
                    particle.startColor    = this.color;

                    // For every other tower of the same owner whose range holds this particle's
                    // scaled position, the alpha is overwritten: 180 if that tower's level
                    // differs, 100 if it matches. The last matching tower decides, and the module
                    // alpha set above is lost for that particle.
                    for (var j = 0; j < gameplayPointsCount; j++)
                    {
                        var towerPointInfo = gameplayPoints[j];
                        if (towerPointInfo == this.point ||
                            towerPointInfo.GetOwner() != this.point.GetOwner())
                        {
                            continue;
                        }

                        if (TowerModule.IsPointInRange(towerPointInfo.towerModule, particle.position, Vector2.zero, 1f) == false)
                        {
                            continue;
                        }

                        if (towerPointInfo.baseModule.level != this.point.baseModule.level)
                        {
                            var rangeColor = particle.startColor;
                            rangeColor.a = 180;
                            particle.startColor = rangeColor;
                        }
                        else
                        {
                            var rangeColor = particle.startColor;
                            rangeColor.a = 100;
                            particle.startColor = rangeColor;
                        }
                    }

                    // particle is a struct copy, so it has to be written back into the array or
                    // none of these changes would stick.
                    particle.axisOfRotation = this.rotationAxis;
                    particle.rotation       = worldAngle;
                    particles[i]            = particle;

                    orderInCircle++;
                }
            }
        }

        #endregion

        #region Level

        /// <summary>
        /// One particle system per range level, holding the rings of all points drawn at that
        /// level. Range i in rangesList owns particles [i * countOnCircle, (i + 1) * countOnCircle)
        /// in the shared array, so list order decides where each ring's block sits.
        /// </summary>
        [Serializable]
        public class Level
        {
            public ParticleSystem particleSystem;
            public  int                  countOnCircle = 40;
            /// <summary>
            /// Kept equal to rangesList.Count by Add, Remove and Clean; it sets the array size and
            /// the loop bound in Update.
            /// </summary>
            private int                  count;
            private ParticleSystem.Particle[] particles;

            public List<Range> rangesList = new List<Range>();

            public Level(ParticleSystem particleSystem, int countOnCircle)
            {
                WeakReferenceInfo.Register(this);

                this.particleSystem = particleSystem;
                this.countOnCircle  = countOnCircle;
                // Starting from Clean leaves the system cleared and stopped, with no particle
                // array, so Update does nothing until the first Add.
                this.Clean();
            }

            /// <summary>
            /// A point that is already present only has its centre and ranges overwritten; no
            /// particles are emitted and its grow tween is not restarted.
            /// </summary>
            public void Add(PointInfo point, Vector2 position, float rangeX, float rangeY)
            {
                if (this.Contains(point) == true)
                {
                    var finded = this.rangesList.FirstOrDefault(x => x.pointId == point.index);
                    finded.position = position;
                    finded.rangeX   = rangeX;
                    finded.rangeY   = rangeY;
                    return;
                }

                var range = new Range(point, position, rangeX, rangeY);
                this.rangesList.Add(range);

                this.count++;

                // Emits one ring's worth of particles, regrows the array to hold every ring, reads
                // the system back and hides the last block. For example, on the second ring with
                // 40 per circle it emits 40, the array becomes 80 long, and indices 40..79 are
                // hidden until Update lays them out.
                this.particleSystem.Emit(this.countOnCircle);
                this.particles = new ParticleSystem.Particle[this.count * this.countOnCircle];
                this.particleSystem.GetParticles(this.particles);
                range.SetNoDraw(ref this.particles, this.countOnCircle * (this.count - 1), this.countOnCircle);
                this.particleSystem.SetParticles(this.particles, this.countOnCircle * this.count);
            }

            /// <summary>
            /// Besides emptying the list, it nulls the array, which makes Update return early; the
            /// null check matters once Uload has released the system.
            /// </summary>
            public void Clean()
            {
                this.rangesList.Clear();
                this.count = 0;

                if (this.particleSystem != null)
                {
                    this.particleSystem.Clear();
                    this.particleSystem.Stop();
                }

                this.particles = null;
            }

            public bool Contains(PointInfo point)
            {
                return this.rangesList.Any(x => x.pointId == point.index);
            }

            /// <summary>
            /// Entries whose point no longer resolves are skipped. Only the first match is removed,
            /// and every later ring shifts down one block. The array shrinks to the new count, so
            /// the next Update reads and writes only count * countOnCircle particles.
            /// </summary>
            public void Remove(PointInfo point)
            {
                var index = -1;
                for (var i = 0; i < this.rangesList.Count; i++)
                {
                    if (this.rangesList[i].point == null)
                    {
                        continue;
                    }
                    if (this.rangesList[i].point.index == point.index)
                    {
                        index = i;
                        break;
                    }
                }

                if (index >= 0)
                {
                    this.rangesList.RemoveAt(index);
                    this.count--;

                    this.particles = new ParticleSystem.Particle[this.count * this.countOnCircle];
                }
            }

            /// <summary>
            /// Reads the live particles, lets each range rewrite its own block in list order, and
            /// writes back exactly offset = count * countOnCircle particles.
            /// </summary>
            public void Update(float deltaTime, float alpha)
            {
                if (this.particles == null)
                {
                    return;
                }

                this.particleSystem.GetParticles(this.particles);

                var offset = 0;
                for (var i = 0; i < this.count; i++)
                {
                    this.rangesList[i].Update(deltaTime, alpha, ref this.particles, offset, this.countOnCircle);
                    offset += this.countOnCircle;
                }

                this.particleSystem.SetParticles(this.particles, offset);
            }

            /// <summary>
            /// Returns the particle system to its pool and drops the reference; after this, Clean
            /// skips its particle-system calls.
            /// </summary>
            public void Uload()
            {
                this.particleSystem.Recycle(true);
                this.particleSystem = null;
            }
        }

        #endregion

        #region IBulletExplodeHandler

        /// <summary>
        /// Optional hook for a bullet: it supplies a different view prefab, and Explode is called
        /// with the landing position and owner when the bullet ends.
        /// </summary>
        public interface IBulletExplodeHandler
        {
            BulletView projectileViewSource { get; }

            void Explode(Vector2 position, Player owner);
        }
        #endregion

        #region BulletItem

        /// <summary>
        /// A pooled projectile. info holds its simulation values and bulletView its on-screen view.
        /// Setup(bulletState) must run first, because the other Setup, SetupVisual and Update all
        /// read info.
        /// </summary>
        [Serializable]
        public class BulletItem : PoolItem
        {
            [NonSerialized, HideInInspector] private BulletView bulletView;

            public BulletInfo info { get; private set; }

            public BulletItem()
            {
                WeakReferenceInfo.Register(this);
            }

            #region Pool

            public override void OnNewPool()
            {
                base.OnNewPool();
            }

            #endregion

            public void Setup(BattleState.Bullets.Bullet bulletState)
            {
                // A fresh BulletInfo is spawned from the bullet pool on every Setup, and its
                // radius is fixed at 10.
                this.info = PoolItem.Spawn<BulletInfo>(Battle.current.parameters.pool.bullets);
                this.info.bulletState = bulletState;
                this.info.radius      = 10f;
            }

            /// <summary>
            /// Spawns a view from the prefab stored in info.values and places it under the tower
            /// root. Progress-driven views are sized to twice the radius, have their trail reset,
            /// and keep their current x and y with z set to 0. Views that ignore progress sit at
            /// the fire point, with its y used for both y and z.
            /// </summary>
            public void SetupVisual()
            {
                this.bulletView = this.info.values.bulletView.Spawn();
                this.bulletView.Init(this.info);
                this.bulletView.SetParent(Battle.current.towers.root);
                this.bulletView.SetTransformAs(this.info.values.bulletView);
                this.bulletView.SetEffectEnabled(true);

                if (this.bulletView.ignoreProgress == false)
                {
                    this.bulletView.SetSize(new UnityEngine.Vector2(this.bulletView.info.GetRadius() * 2f,
                                                                    this.bulletView.info.GetRadius() * 2f));

                    this.bulletView.gameObject.SetActive(true);

                    this.ResetTrail();

                    var position = this.bulletView.transform.position;
                    var pos3D = new Vector3(position.x,
                                            this.bulletView.transform.position.y, 0f);

                    this.bulletView.rectTransform.anchoredPosition3D = pos3D;
                }
                else
                {
                    this.bulletView.rectTransform.anchoredPosition3D = new Vector3(this.info.values.firePoint.x, this.info.values.firePoint.y, this.info.values.firePoint.y);
                }

                // Only when flyTime is zero or negative is the view pointed along startVelocity
                // here; otherwise SetProgress sets the direction each step.
                if (this.info.values.flyTime <= 0f)
                {
                    this.bulletView.SetDirection(this.info.values.startVelocity);
                }

                this.bulletView.InitPositions(this.info.values.firePoint, this.info.values.willAtPosition);
            }

            /// <summary>
            /// Copies the tower's firing data into info.values. prevPosition starts at the fire
            /// point, so the first direction is measured from the muzzle. The view prefab comes
            /// from the explode handler when one is set, so SetExplodeHandler has to run before
            /// this call, as Fire does.
            /// </summary>
            public void Setup(ITowerModule towerModule, Player owner, Unit attackingUnit,
                              IBulletCustomTarget customTarget, Vector2 firePoint,
                              float fireMetersPerSecond, Vector2 willAtPosition, float bulletGravity)
            {
                this.info.values.elapsedTime = 0f;
                this.info.values.point = towerModule.currentPointInfo;
                var explodeHandler = this.info.bulletExplodeHandler;
                this.info.values.bulletView           = explodeHandler == null ? towerModule.bulletViewSource : explodeHandler.projectileViewSource;
                this.info.values.owner                = owner;
                this.info.values.attackingUnit             = attackingUnit;
                this.info.values.customTarget              = customTarget;
                this.info.values.firePoint            = firePoint;
                this.info.values.fireMetersPerSecond  = fireMetersPerSecond;
                this.info.values.willAtPosition       = willAtPosition;
                this.info.values.gravity              = bulletGravity;
                this.info.values.prevPosition         = firePoint;
                TowerModule.CalcBulletFlyParameters(towerModule, this);
            }

            /// <summary>
            /// removeValue false keeps info's values, which OnUnload still reads afterwards. The
            /// view's tweens are stopped before both item and view go back to their pools.
            /// </summary>
            public void Destroy(bool removeValue = true)
            {
                if (removeValue == true)
                {
                    this.info.ClearValue();
                }

                this.bulletView.SetEffectEnabled(false);

                TweenerGlobal.gameTimeInstance.removeTweens(this.bulletView);
                this.Recycle();
                this.bulletView.Recycle(true);
            }

            /// <summary>
            /// Resolves the hit in this order. A unit target goes through TowerModule.OnUnitKill;
            /// otherwise a custom target gets OnProjectileAttack at the landing point. Any explode
            /// handler fires in both cases. The item is then hidden and left to destroy itself
            /// later.
            /// </summary>
            public void OnEnd()
            {
                if (this.info.values.attackingUnit != null)
                {
                    TowerModule.OnUnitKill(this.info.values.point, this.info.values.owner, this.info.values.attackingUnit);
                }
                else if (this.info.values.customTarget != null)
                {
                    this.info.values.customTarget.OnProjectileAttack(this.info.values.willAtPosition);
                }

                this.info.bulletExplodeHandler?.Explode(this.info.values.willAtPosition, this.info.GetOwner());

                this.info.values.attackingUnit = null;
                this.SetEnableState(false);
            }

            /// <summary>
            /// Hiding starts a tween lasting twice the view's fade-out delay. When it completes, it
            /// calls Destroy(false) and then clears info's values, which is how a finished bullet
            /// returns to the pool after AdvanceTick has already removed it from items.
            /// </summary>
            public void SetEnableState(bool enabled)
            {
                var renderer = this.bulletView.spriteRenderer;
                if (renderer != null)
                {
                    renderer.enabled = enabled;
                }

                if (enabled == false)
                {
                    TweenerGlobal.gameTimeInstance.removeTweens(this.bulletView);
                    TweenerGlobal.gameTimeInstance.addTween(this.bulletView, this.bulletView.GetFadeoutDelayTime() * 2f, 0f, 1f)
                                 .tag(this.bulletView, Battle.current)
                                 .onComplete(() =>
                                             {
                                                 this.Destroy(false);
                                                 this.info.ClearValue();
                                             });
                }
            }

            /// <summary>
            /// Projectile motion with t = flyTime * value: x = x0 + vx*t and y = y0 + vy*t -
            /// g*t*t/2. For example, fire point (0,0), velocity (10,20), g 10, flyTime 2 and value
            /// 0.5 give t = 1 and position (10, 15). The facing is taken from the step since the
            /// previous position.
            /// </summary>
            public void SetProgress(float value)
            {
                if (this.bulletView.ignoreProgress == true)
                {
                    return;
                }
                var elapsedTime = this.info.values.flyTime * value;
                float x = this.info.values.firePoint.x + this.info.values.startVelocity.x * elapsedTime;
                float y = this.info.values.firePoint.y + this.info.values.startVelocity.y * elapsedTime - this.info.values.gravity * elapsedTime * elapsedTime /2 ;
                var newPosition = new Vector2(x, y);
                this.bulletView.SetProgress(value);

                var dir = newPosition - this.info.values.prevPosition;
                this.bulletView.SetDirection(dir);
                this.bulletView.SetPosition(newPosition);

                this.info.values.prevPosition = newPosition;
            }

            /// <summary>
            /// A zero flyTime with positive elapsed time gives +Infinity, so Update ends such a
            /// bullet on its first tick.
            /// </summary>
            public float GetProgress()
            {
                return this.info.values.elapsedTime / this.info.values.flyTime;
            }

            /// <summary>
            /// Returns true once progress reaches 1, after OnEnd has run; the caller then drops the
            /// item. For example, flyTime 0.5 with ticks of 0.2 gives progress 0.4, then 0.8, then
            /// 1.2, so it ends on the third tick after being placed at progress 1.2.
            /// </summary>
            public bool Update(float deltaTime)
            {
                this.info.values.elapsedTime += deltaTime;
                var progress = this.GetProgress();
                this.SetProgress(progress);
                if (progress >= 1f)
                {
                    this.OnEnd();
                    return true;
                }

                return false;
            }

            public void ResetTrail()
            {
                this.bulletView.StartCoroutine(this.ResetTrailCoroutine());
            }

            /// <summary>
            /// Setting the trail time to 0 for one frame drops the points the trail already holds;
            /// the original length is then restored at the end of that frame.
            /// </summary>
            private IEnumerator ResetTrailCoroutine()
            {
                var trailRenderer = this.bulletView.trailRenderer;
                if (trailRenderer == null)
                {
                    yield break;
                }
                var trailTime = trailRenderer.time;
                trailRenderer.time = 0f;
                yield return new WaitForEndOfFrame();
                trailRenderer.time = trailTime;
            }

            public int GetTargetId()
            {
                return this.info.values.unitId;
            }

            /// <summary>
            /// Clears the pools of both the prefab and the spawned view, then drops both
            /// references, so the item can't be used after this.
            /// </summary>
            public void OnUnload()
            {
                this.info.values.bulletView.ClearPool();
                this.bulletView.ClearPool();
                this.bulletView = null;
                this.info       = null;
            }

            public void SetExplodeHandler(IBulletExplodeHandler towerChargeInfo)
            {
                this.info.bulletExplodeHandler = towerChargeInfo;
            }
        }

        #endregion

        /// <summary>
        /// Invoked after every Fire call.
        /// </summary>
        public Action              onFire;

        /// <summary>
        /// Tower modules that aren't tied to a map point; they are updated after the point towers
        /// and tracked by customId in values.
        /// </summary>
        public readonly List<ITowerModule>         customTowers = new List<ITowerModule>();
        /// <summary>
        /// Bullets in flight, advanced and removed in AdvanceTick.
        /// </summary>
        public          List<BulletItem>           items        = new List<BulletItem>();
        /// <summary>
        /// Distinct bullet view prefabs pooled in OnLoadBegin, kept so OnUnload can clear their
        /// pools.
        /// </summary>
        private readonly List<BulletView>          bulletViewSources = new List<BulletView>();
        /// <summary>
        /// Index i holds range level i + 1; AddToDraw and Clean rely on this offset.
        /// </summary>
        private          List<Level>               levels;
        public           float                     alpha;
        /// <summary>
        /// Number of levels, set once in Init; the Clean methods loop over it.
        /// </summary>
        private          int                       count;
        public           bool                      serializable;

        #region Constructor

        public TowersModule(Battle battle, GameplayComponent root) : base(battle, root)
        {
            this.SetAlpha(1f);

            this.Init();
        }

        #endregion

        /// <summary>
        /// Read from Battle.current's state on every access and never cached, so a restored state
        /// is seen at once.
        /// </summary>
        public Values values => Battle.current.currentState.towerModules.values;

        #region Controls

        public TowersModule SetAlpha(float alpha)
        {
            this.alpha = alpha;
            return this;
        }

        public TowersModule SetSerializable(bool state)
        {
            this.serializable = state;
            return this;
        }

        #endregion

        public override ModuleGroup group => ModuleGroup.Gameplay;

        /// <summary>
        /// Loads the four range particle prefabs from the database, spawns each under the gameplay
        /// root and wraps each in a Level of 40 particles per ring. Level n is stored at index n -
        /// 1.
        /// </summary>
        public void Init()
        {
            var range1Source =
                DatabaseManager.GetSource<ParticleSystem>(db => db.towerRange1Source);
            var range2Source =
                DatabaseManager.GetSource<ParticleSystem>(db => db.towerRange2Source);
            var range3Source =
                DatabaseManager.GetSource<ParticleSystem>(db => db.towerRange3Source);
            var range4Source =
                DatabaseManager.GetSource<ParticleSystem>(db => db.towerRange4Source);

            range1Source = range1Source.Spawn();
            range2Source = range2Source.Spawn();
            range3Source = range3Source.Spawn();
            range4Source = range4Source.Spawn();

            range1Source.SetParent(this.root);
            range2Source.SetParent(this.root);
            range3Source.SetParent(this.root);
            range4Source.SetParent(this.root);

            this.levels = new List<Level>();
            this.levels.Add(new Level(range1Source, 40));
            this.levels.Add(new Level(range2Source, 40));
            this.levels.Add(new Level(range3Source, 40));
            this.levels.Add(new Level(range4Source, 40));

            this.count = this.levels.Count;
        }

        #region Bullets 

        public BattleState.Bullets.Bullet AllocalteBulletState()
        {
            return new BattleState.Bullets.Bullet();
        }

        public void DeallocateBulletState(BattleState.Bullets.Bullet bulletState)
        {

        }

        #endregion

        /// <summary>
        /// Creates the BulletInfo and BulletItem pools with the configured bullet pool size. It
        /// then pools the bullet view of each player's level-1 tower, skipping players without one;
        /// each prefab is listed only once even when several players share it.
        /// </summary>
        public override void OnLoadBegin(Action callback)
        {
            PoolItem.CreatePool<BulletInfo>(Battle.current.parameters.pool.bullets);
            PoolItem.CreatePool<BulletItem>(Battle.current.parameters.pool.bullets);

            foreach (var activePlayer in this.battle.players.allPlayers)
            {
                var towerBuildingInfo =
                    activePlayer.GetBuildingInfo(PointInfo.Type.Tower, 1);
                if (towerBuildingInfo == null ||
                    towerBuildingInfo.parameters == null ||
                    towerBuildingInfo.parameters.bulletViewSource == null)
                {
                    continue;
                }

                var bulletViewSource = towerBuildingInfo.parameters.bulletViewSource;
                bulletViewSource.CreatePool(this.battle.parameters.pool.bullets, this.battle.GetRoot().transform);
                if (this.bulletViewSources.Contains(bulletViewSource) == false)
                {
                    this.bulletViewSources.Add(bulletViewSource);
                }
            }

            base.OnLoadBegin(callback);
        }

        /// <summary>
        /// Runs one targeting pass straight after loading, so towers can have targets before the
        /// first tick.
        /// </summary>
        public override void OnLoadEnd()
        {
            base.OnLoadEnd();

            this.UpdateTowers(Time.deltaTime);
        }

        /// <summary>
        /// The order matters. Rings are cleared and their systems recycled first. All bullets are
        /// destroyed before any is unloaded, because OnUnload nulls the view that Destroy uses.
        /// Prefab pools and lists are cleared last.
        /// </summary>
        public override void OnUnload(Action callback)
        {
            foreach (var level in this.levels)
            {
                level.Clean();
                level.Uload();
            }

            // items
            for (var i = 0; i < this.items.Count; i++)
            {
                this.items[i].Destroy(false);
            }

            for (var i = 0; i < this.items.Count; i++)
            {
                this.items[i].OnUnload();
            }

            for (int i = 0; i < this.bulletViewSources.Count; i++)
            {
                this.bulletViewSources[i].ClearPool();
            }

            this.bulletViewSources.Clear();
            this.items.Clear();

            this.levels.Clear();

            base.OnUnload(callback);
        }

        /// <summary>
        /// Marks the unit as a target, spawns a bullet with a new state from the battle state, and
        /// sets the explode handler before the tower Setup picks the view prefab. It then builds
        /// the visual, shows it, tracks the item and notifies listeners.
        /// </summary>
        public void Fire(ITowerModule towerModule)
        {
            var attackingUnit = towerModule.attackingUnit;
            attackingUnit?.SetAsTarget();
            var item = PoolItem.Spawn<BulletItem>(Battle.current.parameters.pool.bullets);
            item.Setup(this.battle.currentState.bullets.Spawn());
            item.SetExplodeHandler(towerModule.explodeHandler);
            item.Setup(towerModule, towerModule.GetOwner(), towerModule.attackingUnit, towerModule.customTarget, towerModule.GetFirePosition(), towerModule.fireMetersPerSecond, towerModule.attackPosition, towerModule.bulletGravity);
            item.SetupVisual();
            item.SetEnableState(true);
            this.items.Add(item);

            this.onFire?.Invoke();
        }

        /// <summary>
        /// Offers the unit to each tower point in order, stopping at the first whose SetTarget
        /// accepts it.
        /// </summary>
        public void SetUnit(Unit unit)
        {
            var points = this.battle.gameplay.GetTowers();
            for (var i = 0; i < points.Count; i++)
            {
                var pointInfo = points[i];
                if (TowerModule.SetTarget(pointInfo.towerModule, unit))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Units flagged as in a blind spot are skipped; ResetBlindZones clears the flag at the end
        /// of each AdvanceTick, so only flags set before the next targeting pass count.
        /// </summary>
        private static bool TestUnit(Unit unit)
        {
            return !unit.isInBlindSpot;
        }

        /// <summary>
        /// Clears every ring, removes each point from all levels (-1 matches no level) and then has
        /// each point's tower module refresh its info.
        /// </summary>
        public void UpdateTowersRange()
        {
            for (var i = 0; i < this.levels.Count; i++)
            {
                this.levels[i].Clean();
            }

            var points = Battle.current.gameplay.points;
            for (var i = 0; i < points.Count; i++)
            {
                this.Clean(points[i], -1);
                points[i].towerModule.UpdateInfo();
            }
        }

        /// <summary>
        /// Only idle towers that are neither blind nor disabled search for a target, and the search
        /// stops at the first SetTarget that succeeds. Enemy units come first, then destructible
        /// objects for non-neutral towers, then the fly bomb for towers owned by the local player.
        /// </summary>
        private static void UpdateTower(ITowerModule tower, float deltaTime)
        {
            if (tower.isBlind == true)
            {
                return;
            }

            if (tower.state != TowerModule.State.Idle || tower.isDisabled == true)
            {
                return;
            }

            var owner = tower.GetOwner();
            var groups    = Battle.current.units.groups;
            // When any group has a kill aura, the first pass looks only at aura groups and units
            // with a killAura. If nothing is taken, hasAura is switched off and the outer loop
            // scans every enemy unit once more. Without auras there is a single pass.
            var hasAura = Battle.current.units.killAuraGroupsCount > 0;
            for(; ;)
            {
                UnitGroup group;
                // next is read before the checks, because the for header has no step and each
                // continue relies on group already having moved on; the unit loop does the same.
                for (group = groups.first; group != null;)
                {
                    var current = group;
                    group = group.next;
                    if (hasAura == true)
                    {
                        if (current.killAuraCount == 0)
                        {
                            continue;
                        }
                    }

                    if (current.isFake == true)
                    {
                        continue;
                    }

                    if (Battle.current.players.InAlliance(current.owner, owner) == true)
                    {
                        continue;
                    }

                    var unit = current.units.first;
                    while (unit != null)
                    {
                        var current2 = unit;
                        unit = unit.next;
                        // Units using a special move skill, units already targeted, and blind-spot
                        // units are never chosen.
                        if (current2.hasSpecialMoveSkill == true)
                        {
                            continue;
                        }

                        if (current2.targeted == true)
                        {
                            continue;
                        }
                        if (TestUnit(current2) == false)
                        {
                            continue;
                        }

                        if (hasAura == true && current2.killAura == null)
                        {
                            continue;
                        }

                        if (TowerModule.SetTarget(tower, current2) == true)
                        {
                            return;
                        }
                    }
                }

                if (hasAura == true)
                {
                    hasAura = false;
                    continue;
                }

                break;
            }

            // Neutral towers stop here and never attack objects or the fly bomb.
            var neutralPlayer = Battle.current.players.neutral;
            if (tower.GetOwner() == neutralPlayer)
            {
                return;
            }

            // destructible objects
            var destructibleObjects = Battle.current.gameplay.destructibleObjects;
            for (var i = 0; i < destructibleObjects.Count; i++)
            {
                var currentObject = destructibleObjects[i];
                if (currentObject.isAbleForAttack == false)
                {
                    continue;
                }

                if (TowerModule.SetTarget(tower, currentObject) == false)
                {
                    continue;
                }

                return;
            }

            var flyBomb = Battle.current.environment.flyBomb;
            if (flyBomb == null)
            {
                return;
            }

            if ( tower.GetOwner().isLocal == true && flyBomb.isAbleForAttack == true)
            {
                TowerModule.SetTarget(tower, flyBomb);
            }
        }

        /// <summary>
        /// Point towers are updated before custom towers, so point towers get the first chance at
        /// units that become targeted.
        /// </summary>
        private void UpdateTowers(float deltaTime)
        {
            var points = this.battle.gameplay.GetTowers();
            for (var i = 0; i < points.Count; i++)
            {
                var pointInfo = points[i];
                TowersModule.UpdateTower(pointInfo.towerModule, deltaTime);
            }

            for (var i = 0; i < this.customTowers.Count; i++)
            {
                TowersModule.UpdateTower(this.customTowers[i], deltaTime);
            }
        }

        /// <summary>
        /// level is 1-based. The point is first removed from every other level, then added to or
        /// updated in this one. For example, level 3 skips index 2 in Clean and goes into
        /// levels[2].
        /// </summary>
        public void AddToDraw(PointInfo point, Vector2 position, float rangeX, float rangeY, int level)
        {
            this.Clean(point, level);
            this.levels[level - 1].Add(point, position, rangeX, rangeY);
        }

        public void Clean()
        {
            for (var i = 0; i < this.count; i++)
            {
                this.levels[i].Clean();
            }
        }

        /// <summary>
        /// except is a 1-based level to leave alone; the default -1 can never equal i, so the point
        /// is removed from every level.
        /// </summary>
        public void Clean(PointInfo point, int except = -1)
        {
            // Clean from radii
            for (var i = 0; i < this.count; i++)
            {
                if (i == except - 1)
                {
                    continue;
                }

                this.levels[i].Remove(point);
            }
        }

        /// <summary>
        /// Finished bullets are removed in place, and i-- keeps the element that shifts into slot i
        /// from being skipped. Targeting runs after the bullets move, and blind spots are reset
        /// last.
        /// </summary>
        public override void AdvanceTick(float deltaTime)
        {
            // Update current bullets
            for (var i = 0; i < this.items.Count; i++)
            {
                var item = this.items[i];
                if (item.Update(deltaTime) == true)
                {
                    this.items.RemoveAt(i);
                    i--;
                }
            }

            this.UpdateTowers(deltaTime);

            this.ResetBlindZones();
        }

        private void ResetBlindZones()
        {
            var groups = this.battle.units.groups;
            for (var group = groups.first; group != null; group = group.next)
            {
                var units = group.units;
                for (var unit = units.first; unit != null; unit = unit.next)
                {
                    unit.isInBlindSpot = false;
                }
            }
        }

        /// <summary>
        /// Render side only: each level lays out its rings using the current alpha.
        /// </summary>
        public override void Update(float deltaTime)
        {
            for (var i = 0; i < this.levels.Count; i++)
            {
                this.levels[i].Update(deltaTime, this.alpha);
            }
        }

        /// <summary>
        /// Destroys current bullets with their values cleared, then rebuilds from the saved states.
        /// Bullets already at or past progress 1 are dropped; for example, elapsed 0.3 of flyTime
        /// 0.6 is restored at progress 0.5. New items are created with new rather than taken from
        /// the pool.
        /// </summary>
        public void RestoreBullets(IEnumerable<BattleState.Bullets.Bullet> bulletStates)
        {
            // reset current bullets
            for (int i = 0; i < this.items.Count; i++)
            {
                var item = this.items[i];
                item.Destroy(true);
            }

            this.items.Clear();

            foreach (var bulletState in bulletStates)
            {
                var progress = bulletState.values.elapsedTime / bulletState.values.flyTime;
                if (progress >= 1f)
                {
                    continue;
                }

                var item = new BulletItem();
                item.Setup(bulletState);
                item.SetupVisual();
                this.items.Add(item);
            }
        }

        private struct BlindStopInfo
        {
            public SkillElement              element;
            public SkillUnitsFilter          filter;
        }

        /// <summary>
        /// The list and the id list in values are kept in step, so RestoreState can rebuild the
        /// list later.
        /// </summary>
        public void AddCustomTowerModule(ITowerModule towerModule)
        {
            this.customTowers.Add(towerModule);
            this.values.customTowerIds.Add(towerModule.customId);
        }

        public void RemoveCustomTowerModule(ITowerModule towerModule)
        {
            // List.Remove takes out only the first matching entry from each list.
            this.customTowers.Remove(towerModule);
            this.values.customTowerIds.Remove(towerModule.customId);
        }

        /// <summary>
        /// Rebuilds customTowers from the ids stored in values; ids whose skill modificator isn't
        /// an ITowerModule are skipped.
        /// </summary>
        public void RestoreState(BattleState.TowerModules towerModules)
        {
            this.customTowers.Clear();

            var ids = this.values.customTowerIds;
            for (int i = 0; i < ids.Count; i++)
            {
                var ctm = this.battle.skills.GetModificator(ids[i]) as ITowerModule;
                if(ctm == null)
                    continue;
                this.customTowers.Add(ctm);
            }
        }
    }
}
