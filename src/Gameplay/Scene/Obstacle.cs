/*
 * Scene object type for obstacles that adds nothing to SceneObject.
 */
namespace MW2.Gameplay.Scene {
    public class Obstacle : SceneObject { }
}
