/*
 * Base data for a networked scene object, holding a radius (160 by default) plus owner access and
 * change hooks for subclasses. SetOwnerInfo finds the player matching a PlayerInfo in the current
 * battle and passes it to the abstract SetOwner. The hooks are empty by default.
 */
namespace MW2.Gameplay.Modules {
    using Database;
    using Managers.Multiplayer;

    public abstract class SceneObjectInfo : NetworkObject {

        [UnityEngine.HeaderAttribute("Base")]
        public float radius = 160;

        public SceneObjectInfo() { }

        public SceneObjectInfo(float radius) {

            this.radius = radius;

        }

        public Battle GetBattle() {

            return Battle.current;

        }

        /// <summary>
        /// Needs Battle.current to be set, because GetBattle reads it directly.
        /// </summary>
        public void SetOwnerInfo(PlayerInfo ownerInfo) {
            
            var owner = this.GetBattle().players.GetByInfo(ownerInfo);
            this.SetOwner(owner);
            
        }

        public abstract void SetOwner(Player owner);
        public abstract Player GetOwner();

        public virtual float GetRadius() {

            return this.radius;

        }
        
        public virtual UnityEngine.Vector2 GetShootProjectileOffset() {

            return UnityEngine.Vector2.zero;

        }

        /// <summary>
        /// SceneObject.SetPosition and BulletView.SetPosition call this after every move.
        /// </summary>
        public virtual void OnPositionChanged() {
            
        }

        public virtual void OnOwnerChanged(Player oldOwner, Player newOwner) {
            
        }

        public virtual void OnDeserializedModule() {
            
        }

    }
}
