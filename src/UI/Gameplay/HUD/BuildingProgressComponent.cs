/*
 * An animated progress component that adds no behaviour of its own.
 */
namespace MW2.UI.Gameplay.HUD {
    using UIC = UnityEngine.UI.Windows.Components;

    public class BuildingProgressComponent : UIC.ProgressAnimatedComponent {

    }

}
