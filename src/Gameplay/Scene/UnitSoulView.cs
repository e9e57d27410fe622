/*
 * Scene view for a soul that places its RectTransform at a 2D point, copying y into z for depth,
 * then notifies its info.
 */
namespace MW2.Gameplay.Scene {
    using UnityEngine;

    public class UnitSoulView : SceneObject {
        public RectTransform targetPoint;
        public SpriteRenderer spriteRenderer;

        public override void SetPosition(Vector2 position) {
            this.targetPoint.anchoredPosition3D = new Vector3(position.x, position.y, position.y);
            this.info.OnPositionChanged();
        }
    }
}
