using UnityEngine.UI.Windows;

namespace MW2.UI.EditorTools.Console.Components {

    /// <summary>
    /// Plain decoration (a frame) shown and hidden as a whole.
    /// </summary>
    public class DecoratorComponent : WindowComponent {
    }

}
