/*
 * Sets a localized image and a localized text from two localization keys.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.FirstScreen.Components
{
    public class ContentComponent : WindowComponent
    {
        public ImageComponent image;
        public TextComponent text;

        public void SetInfo(LocalizationKey keyImage, LocalizationKey keyText)
        {
            this.image.SetImage(keyImage);
            this.text.SetText(keyText);
        }
    }
}
