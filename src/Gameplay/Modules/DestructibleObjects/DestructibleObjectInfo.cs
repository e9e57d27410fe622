namespace MW2.Gameplay.Modules.DestructibleObjects {

    using MW2.Database;
    using MW2.Database.Map;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Scene;
    using UnityEngine;

    /// <summary>
    /// A destructible map object (a barricade on routes). Towers of the players shoot it, one hp
    /// per bullet; capturing every point of one of its groups destroys it at once. While it stands,
    /// and until its destroy animation has run, the routes it closes stay locked.
    /// </summary>
    public class DestructibleObjectInfo : SceneObjectInfo, IBulletCustomTarget {

        /// <summary>
        /// Kind of object; each kind has its own DestructionObjectBuildingInfo.
        /// </summary>
        public enum Type : byte {

            Default = 0

        }

        public readonly int index;
        public readonly DestructibleObject viewController;
        public readonly MapDestructibleObjectsModule.DestructibleObjectInfo info;
        public readonly DestructionObjectBuildingInfo destructionObjectBuildingInfo;

        public DestructibleObjectInfo(int index, DestructibleObject viewController, MapDestructibleObjectsModule.DestructibleObjectInfo info, DestructionObjectBuildingInfo destructionObjectBuildingInfo) : base(info.radius) {

            this.index = index;
            this.viewController = viewController;
            this.info = info;
            this.destructionObjectBuildingInfo = destructionObjectBuildingInfo;

            // The view is bound first: Reset refreshes the hp it shows.
            this.viewController.Init(this);
            this.Reset();

        }

        /// <summary>
        /// Read from the current battle state by index, so restores bring the object back.
        /// </summary>
        public BattleState.DestructibleObjects.DestructibleObject.Values values => Battle.current.currentState.destructibleObjects.Get(this.index).values;

        public float hp {
            get => this.values.hp;
            private set => this.values.hp = value;
        }

        public float destroyTimer {
            get => this.values.destroyTimer;
            private set => this.values.destroyTimer = value;
        }

        public bool isAbleForAttack => this.hp > 0f && this.info.ignoreTowersDamage == false;

        public Vector2 towerShift => Vector2.zero;
        public bool isNeedInPrediction => false;
        public Vector2 velocity => Vector2.zero;

        public override Player GetOwner() {

            return Battle.current.players.neutral;

        }

        public override void SetOwner(Player owner) {
        }

        public Vector2 GetPosition() {

            return this.info.position;

        }

        public Vector2 GetRangePosition() {

            return this.info.position;

        }

        public bool IsWillBeAbleInTime(float t) {

            return this.isAbleForAttack;

        }

        public Vector2 GetPositionForTimeFromNow(float t) {

            return this.info.position;

        }

        public void SetCustomTimeToBullet(float time) {
        }

        /// <summary>
        /// The object stands still, so bullets keep their own flight time.
        /// </summary>
        public bool GetCustomTimeToBullet(out float time) {

            time = 0f;
            return false;

        }

        public void OnProjectileAttack(Vector2 position) {

            if (this.isAbleForAttack == false) return;

            this.viewController.ShowBulletEffect(position);
            this.SetHp(this.hp - 1f);

        }

        /// <summary>
        /// Capturing all points of any destructIfCatched group for one player destroys the object.
        /// </summary>
        public void OnOwnerChanged(PointInfo pointInfo, Player oldOwner, Player newOwner) {

            if (this.hp <= 0f || this.info.destructIfCatched == null) return;

            var neutral = Battle.current.players.neutral;
            if (newOwner == null || newOwner == neutral) return;

            var gameplay = Battle.current.gameplay;
            for (int i = 0; i < this.info.destructIfCatched.Length; ++i) {

                var indices = this.info.destructIfCatched[i].indices;
                if (indices == null || System.Array.IndexOf(indices, pointInfo.index) < 0) continue;

                var captured = true;
                for (int j = 0; j < indices.Length && captured == true; ++j) {

                    var point = gameplay.GetPointInfo(indices[j]);
                    captured = point != null && point.GetOwner() == newOwner;

                }

                if (captured == true) {

                    this.SetHp(0f);
                    return;

                }

            }

        }

        public void AdvanceTick(float deltaTime) {

            if (this.destroyTimer <= 0f) return;

            this.destroyTimer -= deltaTime;
            if (this.destroyTimer > 0f) return;

            this.destroyTimer = 0f;
            this.OpenRoutes();

        }

        public void Reset() {

            this.hp = this.info.hp;
            this.destroyTimer = 0f;
            this.viewController.OnReset();

        }

        private void SetHp(float value) {

            var prevHp = this.hp;
            this.hp = Mathf.Max(0f, value);
            this.viewController.OnHpChanged(prevHp, this.hp);

            if (prevHp <= 0f || this.hp > 0f) return;

            this.viewController.OnDestructed();
            this.destroyTimer = this.info.destroyDuration;
            if (this.destroyTimer <= 0f) this.OpenRoutes();

        }

        private void OpenRoutes() {

            var routes = Battle.current.routes.GetList();
            for (int i = 0; i < routes.Count; ++i) {

                routes[i].RemoveLocker(this.index);

            }

        }

    }

}
