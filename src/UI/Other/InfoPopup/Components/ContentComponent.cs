/*
 * Window component that exposes the text and image parts of an info popup's body.
 */
namespace MW2.UI.Other.InfoPopup.Components {

    using UnityEngine.UI.Windows;

    public class ContentComponent : UnityEngine.UI.Windows.WindowComponent {

        public UnityEngine.UI.Windows.Components.TextComponent text;
        public UnityEngine.UI.Windows.Components.ImageComponent image;
        
    }

}
