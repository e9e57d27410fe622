namespace MW2.Database.Bullets {

    using MW2.Extensions;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules;

    /// <summary>
    /// Scene-object side of a tower bullet. Its flight lives in a bullet record of the battle
    /// state; the info is pooled and gives the record back with ClearValue.
    /// </summary>
    public class BulletInfo : SceneObjectInfo, IPoolItem {

        public BattleState.Bullets.Bullet bulletState;
        public TowersModule.IBulletExplodeHandler bulletExplodeHandler;

        public bool inPool { get; set; }
        public int poolIndex { get; set; }

        public BattleState.Bullets.Bullet.Values values => this.bulletState.values;

        public void OnNewPool() {
        }

        public override Player GetOwner() {

            return this.values.owner;

        }

        public override void SetOwner(Player owner) {

            this.values.owner = owner;

        }

        /// <summary>
        /// Removes the bullet's record from the battle state and returns the info to its pool.
        /// Calling it again does nothing.
        /// </summary>
        public void ClearValue() {

            if (this.bulletState == null) return;

            if (Battle.current != null) Battle.current.currentState.bullets.Remove(this.bulletState);
            this.bulletState = null;
            this.bulletExplodeHandler = null;
            Pool.Recycle(this);

        }

    }

}
