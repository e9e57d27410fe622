namespace MW2.Gameplay.Scene.Shadows {

    /// <summary>
    /// The shadow prefab of capture points (DatabaseMap.shadowPointSource).
    /// </summary>
    public class PointUIShadow : UIShadow {
    }

}
