/*
 * Scene object for a destructible map object. It binds the runtime info and the map entry, places
 * the object at the map position and forwards destruction, reset, hp and hit events to its visual
 * component. The Init override takes any SceneObjectInfo and stops after the base init if the info
 * is not a DestructibleObjectInfo. The two-argument Init takes the map entry directly and does not
 * build the visual.
 */
namespace MW2.Gameplay.Scene {

    using Database;
    using Database.Map;
    using Modules;
    using Gameplay.Modules.DestructibleObjects;
    using Scene.Components;

    [System.Serializable]
    public class DestructibleObject : SceneObject {

        public MapDestructibleObjectsModule.DestructibleObjectInfo destructibleObjectMapInfo { get; private set; }
        public DestructibleObjectInfo destructibleObjectInfo { get; private set; }

        public DestructibleObjectVisualComponent visual;
        
        public override void Init(SceneObjectInfo info) {

            base.Init(info);

            this.destructibleObjectInfo = info as DestructibleObjectInfo;
            if (this.destructibleObjectInfo == null) return;

            // The map entry comes from the runtime info itself.
            this.destructibleObjectMapInfo = this.destructibleObjectInfo.info;

            // InitView reads destructibleObjectInfo, so that property must be set before this
            // call.
            this.visual.InitView(this);
            
            // SetPosition also calls info.OnPositionChanged, which relies on base.Init having
            // stored info.
            this.SetPosition(this.destructibleObjectMapInfo.position);

        }

        public void Init(DestructibleObjectInfo info, MapDestructibleObjectsModule.DestructibleObjectInfo mapInfo) {

            base.Init(info);

            this.destructibleObjectInfo = info;
            this.destructibleObjectMapInfo = mapInfo;

            // The visual is not set up on this path, so it keeps whatever view it had before.
            this.SetPosition(this.destructibleObjectMapInfo.position);

        }

        public void OnDestructed() {
         
            this.visual.OnDestructed();
            
        }
        
        public void OnReset() {
            
            this.visual.OnReset();
            
        }

        public void RefreshHp() {
            
            this.visual.RefreshHp();

        }

        public void OnHpChanged(float prevHp, float currentHp) {

            this.visual.OnHpChanged(prevHp, currentHp);

        }
        
        public void ShowBulletEffect(UnityEngine.Vector2 position) {
            
            this.visual.ShowBulletEffect(position);

        }

    }

}
