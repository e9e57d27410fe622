/*
 * Runs a neutral environment hazard as a two-state machine that AdvanceTick steps. Idle counts
 * down a random pause; Flying moves along one rally segment and schedules bomb drops until the
 * segment is covered or health reaches zero. Everything that changes, including the falling bombs,
 * lives in FlyBombValue, so copying the values resumes the bomber mid-pass, while the config is
 * only read. The bullet-target members let towers aim using the same position formula the
 * simulation uses, evaluated ahead in time. The visualiser only mirrors the state and is never
 * read back.
 */
using System.Collections.Generic;
using MW2.Database.Map;
using MW2.UI.Gameplay.Gameplay;
using UnityEngine;
using UnityEngine.Extensions;

// The usings stay outside the namespace, so Random is the battle's MW2.Gameplay.Modules.Random.
namespace MW2.Gameplay.Modules.Environment {

    /// <summary>
    /// A bomber that crosses the map between rally points. After an idle pause it flies one pass
    /// from a random rally start to its end, wobbling, and drops bombs at random periods; each bomb
    /// falls from its drop height and sets off the explosion skill for the neutral player where it
    /// lands. Towers of a local player can shoot it; it goes away when its health runs out.
    /// </summary>
    public class FlyBomb : BossBase, IBulletCustomTarget {

        public enum State : byte {

            Idle,
            Flying

        }

        /// <summary>
        /// A bomb in flight: the map point where the explosion starts and the seconds left until it
        /// lands.
        /// </summary>
        public class Bomb {

            public Vector2 target;
            public float fallTimer;

        }

        public class FlyBombValue : BossValueBase {

            public State state;
            public float idleTimer;
            public int rallyIndex;
            public float distance;
            public float flyTime;
            public float dropTimer;
            public int bombsDropped;
            public int health;
            public float customBulletTime;
            public bool hasCustomBulletTime;
            /// <summary>
            /// CopyFrom builds a new list of new Bomb objects, so bombs in a snapshot count down
            /// separately from the live ones.
            /// </summary>
            public List<Bomb> bombs = new List<Bomb>();

            public override BossValueBase CreateInstance() => new FlyBombValue();

            public override void CopyFrom(BossValueBase value) {

                base.CopyFrom(value);
                var other = (FlyBombValue)value;
                this.state = other.state;
                this.idleTimer = other.idleTimer;
                this.rallyIndex = other.rallyIndex;
                this.distance = other.distance;
                this.flyTime = other.flyTime;
                this.dropTimer = other.dropTimer;
                this.bombsDropped = other.bombsDropped;
                this.health = other.health;
                this.customBulletTime = other.customBulletTime;
                this.hasCustomBulletTime = other.hasCustomBulletTime;
                this.bombs = new List<Bomb>(other.bombs.Count);
                for (int i = 0; i < other.bombs.Count; ++i) {

                    this.bombs.Add(new Bomb { target = other.bombs[i].target, fallTimer = other.bombs[i].fallTimer });

                }

            }

        }

        private readonly MapEnvironmentModule.FlyBomb config;
        private Component visualiser;

        public FlyBomb(Module module, GameplayComponent root, MapEnvironmentModule.FlyBomb config) : base(module, root) {

            this.config = config;
            this.values = new FlyBombValue();
            // The first pass waits for a random idle duration. The values object must already be
            // assigned here, because flyBombValues casts this.values.
            this.flyBombValues.idleTimer = this.GetIdleDuration();

            var explosionSkill = this.config.explosionSkill;
            // The explosion skill is loaded once for the bomber's lifetime, and OnUnload releases
            // it.
            if (explosionSkill != null) explosionSkill.OnLoad(explosionSkill.OnLoadLate);

        }

        public FlyBombValue flyBombValues => (FlyBombValue)this.values;

        /// <summary>
        /// Only a bomber that is flying and still has health can be targeted or hit.
        /// </summary>
        public bool isAbleForAttack => this.flyBombValues.state == State.Flying && this.flyBombValues.health > 0;

        public Vector2 towerShift => Vector2.zero;

        public bool isNeedInPrediction => true;

        /// <summary>
        /// The straight-line velocity along the pass without the wobble, zero while idle. If the
        /// rally start equals its end, the normalized direction is zero.
        /// </summary>
        public Vector2 velocity {
            get {
                if (this.flyBombValues.state != State.Flying) return Vector2.zero;
                var rally = this.GetRally();
                return (rally.end - rally.start).normalized * this.config.flyVelocity;
            }
        }

        public override void AdvanceTick(float deltaTime) {

            base.AdvanceTick(deltaTime);

            // Bombs are stepped in both states, so bombs dropped during a pass still land after
            // the pass has ended.
            this.UpdateBombs(deltaTime);

            var state = this.flyBombValues;
            if (state.state == State.Idle) {

                state.idleTimer -= deltaTime;
                // Without rally points the bomber stays idle and the timer keeps falling below
                // zero. A pass would start on the first tick after points exist.
                if (state.idleTimer <= 0f && this.config.rallyPoints != null && this.config.rallyPoints.Length > 0) this.StartPass();

            } else {

                // Distance grows by speed times delta. For example, at 5 per second and a 0.1 s
                // tick it grows by 0.5, so a 30-long pass takes 60 ticks.
                state.distance += this.config.flyVelocity * deltaTime;
                state.flyTime += deltaTime;
                // On the tick that reaches the end, the pass ends and no drop is checked.
                if (state.distance >= this.GetPassLength()) {

                    this.EndPass();

                } else {

                    this.UpdateDrop(deltaTime);

                }

            }

            this.UpdateVisualiser();

        }

        public override void InitVisualizer() {

            base.InitVisualizer();

            var source = this.config.visualiser;
            // Repeated calls don't spawn a second visualiser, and nothing is spawned without a
            // configured source.
            if (this.visualiser != null || source == null) return;

            this.visualiser = source.Spawn();
            // Parented without keeping its world position, because UpdateVisualiser places it with
            // localPosition in the root's space.
            this.visualiser.SetParent(this.root, false);
            this.UpdateVisualiser();

        }

        public override void OnUnload() {

            base.OnUnload();

            if (this.visualiser != null) this.visualiser.Recycle();
            this.visualiser = null;

            if (this.config.explosionSkill != null) this.config.explosionSkill.OnUnload();

        }

        public Vector2 GetPosition() {

            return this.GetPositionAt(this.flyBombValues.distance, this.flyBombValues.flyTime);

        }

        public Vector2 GetRangePosition() {

            return this.GetPosition();

        }

        /// <summary>
        /// For example, at distance 10, speed 5 and t = 2 the bomber would be at 20, which counts
        /// only if the pass is longer than 20.
        /// </summary>
        public bool IsWillBeAbleInTime(float t) {

            return this.isAbleForAttack && this.flyBombValues.distance + this.config.flyVelocity * t < this.GetPassLength();

        }

        public Vector2 GetPositionForTimeFromNow(float t) {

            // Time moves forward along with distance, so the predicted wobble matches what
            // AdvanceTick will produce.
            return this.GetPositionAt(this.flyBombValues.distance + this.config.flyVelocity * t, this.flyBombValues.flyTime + t);

        }

        /// <summary>
        /// Kept in the values so it survives snapshots; StartPass and EndPass clear the flag.
        /// </summary>
        public void SetCustomTimeToBullet(float time) {

            this.flyBombValues.customBulletTime = time;
            this.flyBombValues.hasCustomBulletTime = true;

        }

        public bool GetCustomTimeToBullet(out float time) {

            time = this.flyBombValues.customBulletTime;
            return this.flyBombValues.hasCustomBulletTime;

        }

        /// <summary>
        /// Every hit takes one health; the bomber leaves when it has none left.
        /// </summary>
        public void OnProjectileAttack(Vector2 position) {

            // Hits while idle or after health is gone do nothing. With a config health of 3, the
            // third hit ends the pass.
            if (this.isAbleForAttack == false) return;

            --this.flyBombValues.health;
            if (this.flyBombValues.health <= 0) this.EndPass();

        }

        private void StartPass() {

            var state = this.flyBombValues;
            state.state = State.Flying;
            // The chosen index must stay valid for rallyPoints, because GetRally indexes the array
            // with it directly.
            state.rallyIndex = Random.GetInt(0, this.config.rallyPoints.Length);
            state.distance = 0f;
            state.flyTime = 0f;
            state.bombsDropped = 0;
            // Health and the bomb count reset from the config on every pass.
            state.health = this.config.health;
            state.hasCustomBulletTime = false;
            // The first drop comes after one random period, not at the start of the pass.
            state.dropTimer = Random.GetFloat(this.config.minDropBombPeriod, this.config.maxDropBombPeriod);

        }

        private void EndPass() {

            var state = this.flyBombValues;
            state.state = State.Idle;
            // Bombs still falling and rallyIndex are kept; only the state, idle timer and custom
            // bullet time change.
            state.idleTimer = this.GetIdleDuration();
            state.hasCustomBulletTime = false;

        }

        private void UpdateDrop(float deltaTime) {

            var state = this.flyBombValues;
            state.dropTimer -= deltaTime;
            if (state.dropTimer > 0f) return;

            // The timer is re-armed before the limit check, so the drop cycle keeps running after
            // the limit. A negative maxBombsByPass means no limit; with a limit of 3, every due
            // drop after the third is skipped.
            state.dropTimer = Random.GetFloat(this.config.minDropBombPeriod, this.config.maxDropBombPeriod);
            if (this.config.maxBombsByPass >= 0 && state.bombsDropped >= this.config.maxBombsByPass) return;

            // The bomber is drawn at its height above the ground, so the bomb lands that far below
            // it on the map and falls for sqrt(2h/g) seconds.
            var height = Random.GetFloat(this.config.minDropBombHeight, this.config.maxDropBombHeight);
            var bomb = new Bomb {
                target = this.GetPosition() - new Vector2(0f, height),
                fallTimer = Mathf.Sqrt(2f * height / Mathf.Max(Mathf.Abs(this.config.gravity), 0.0001f))
            };
            state.bombs.Add(bomb);
            ++state.bombsDropped;

        }

        private void UpdateBombs(float deltaTime) {

            var bombs = this.flyBombValues.bombs;
            // Walking backwards keeps RemoveAt from shifting bombs that have not been visited yet.
            for (int i = bombs.Count - 1; i >= 0; --i) {

                var bomb = bombs[i];
                bomb.fallTimer -= deltaTime;
                if (bomb.fallTimer > 0f) continue;

                bombs.RemoveAt(i);
                var explosionSkill = this.config.explosionSkill;
                // The explosion is started for the neutral player at the stored target, even if
                // the bomber has since moved on or ended its pass.
                if (explosionSkill != null) Battle.current.skills.StartSkillForPlayer(Battle.current.players.neutral, bomb.target, explosionSkill);

            }

        }

        private MapEnvironmentModule.FlyBomb.RallyPoints GetRally() {

            return this.config.rallyPoints[this.flyBombValues.rallyIndex];

        }

        private float GetPassLength() {

            var rally = this.GetRally();
            return Vector2.Distance(rally.start, rally.end);

        }

        /// <summary>
        /// The straight line of the pass plus a wobble of amplitude and frequency on each axis.
        /// </summary>
        private Vector2 GetPositionAt(float distance, float time) {

            if (this.config.rallyPoints == null || this.config.rallyPoints.Length == 0) return Vector2.zero;

            var rally = this.GetRally();
            var length = Vector2.Distance(rally.start, rally.end);
            // Distance is turned into a clamped fraction of the segment. For example, 15 along a
            // 30-long segment gives 0.5, the midpoint; a zero-length segment uses its end point.
            var t = length > 0f ? Mathf.Clamp01(distance / length) : 1f;
            var wobble = new Vector2(
                this.config.amplitude.x * Mathf.Sin(2f * Mathf.PI * this.config.frequency.x * time),
                this.config.amplitude.y * Mathf.Sin(2f * Mathf.PI * this.config.frequency.y * time));
            return Vector2.Lerp(rally.start, rally.end, t) + wobble;

        }

        private float GetIdleDuration() {

            return Random.GetFloat(this.config.minIdleDuration, this.config.maxIdleDuration);

        }

        private void UpdateVisualiser() {

            if (this.visualiser == null) return;

            var flying = this.flyBombValues.state == State.Flying;
            // The visualiser is hidden while idle and not moved until the next pass.
            this.visualiser.gameObject.SetActive(flying);
            if (flying == false) return;

            var position = this.GetPosition();
            // The z coordinate repeats y rather than staying constant.
            this.visualiser.transform.localPosition = new Vector3(position.x, position.y, position.y);
            this.visualiser.transform.localScale = Vector3.one * this.config.scale;

        }

    }

}
