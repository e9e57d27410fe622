/*
 * Hosts the visual of one destructible object inside a window and forwards hp and hit events to
 * it. InitView recycles any earlier view and then spawns the tempView prefab from the object's
 * building parameters under this component. The later methods use null-conditional calls, so they
 * do nothing while no view exists.
 */
namespace MW2.Gameplay.Scene.Components {
    using MW2.Gameplay.Modules.DestructibleObjects;
    using UnityEngine.Extensions;
    using UnityEngine.UI.Windows;

    public class DestructibleObjectVisualComponent : WindowComponent {

        private DestructibleObjectView currentView;
        private DestructibleObjectInfo currentObject;

        public void InitView(DestructibleObject destructibleObject) {
            
            // The old view is reset and deactivated before Recycle, so it goes back to the pool in
            // its default state.
            if (this.currentView != null) {
                this.currentView.ResetToDefault();
                this.currentView.gameObject.SetActive(false);
                this.currentView.Recycle();
                this.currentView = null;
            }
            
            // Set even when no view spawns, so RefreshHp can read hp once a view exists.
            this.currentObject = destructibleObject.destructibleObjectInfo;
            var parameters = this.currentObject.destructionObjectBuildingInfo.parameters;
            var visual = parameters.tempView;
            // When no tempView is set, currentView stays null and the methods below do nothing.
            if (visual == null) return;
            
            this.currentView = visual.Spawn(visual.transform.position);
            this.currentView.SetParent(this.transform);
            // After the transform is copied, zero size delta and anchored position place the view
            // at its anchors with no extra size.
            this.currentView.SetTransformAs(visual);

            var rt = this.currentView.transform as UnityEngine.RectTransform;
            rt.sizeDelta = UnityEngine.Vector2.zero;
            rt.anchoredPosition = UnityEngine.Vector2.zero;
            
        }

        public void OnDestructed() {
            
        }

        public void OnReset() {
            this.RefreshHp();
        }
        
        public void RefreshHp() {
            // Hp is passed as a float, and DestructibleObjectView truncates it for the animator.
            this.currentView?.RefreshHp(this.currentObject.hp);
        }

        public void OnHpChanged(float prevHp, float currentHp) {
            
            this.currentView?.OnHpChanged(prevHp, currentHp);
            
        }
        
        public void ShowBulletEffect(UnityEngine.Vector2 position) {
            
            this.currentView?.ShowBulletEffect(position);
            
        }

    }

}
