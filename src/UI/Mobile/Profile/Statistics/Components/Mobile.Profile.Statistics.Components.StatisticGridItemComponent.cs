/*
 * One statistic cell: a value text and, in the overload with a key, a caption localized with the
 * value as its argument.
 */
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Profile.Statistics.Components
{
    public class StatisticGridItemComponent : UnityEngine.UI.Windows.WindowComponent
    {
        public TextComponent caption;
        public TextComponent value;

        public void SetValue(int value, LocalizationKey key, FullTextFormat textFormat)
        {
            // Zero shows a hyphen with no format instead of a formatted 0.
            if (value == 0)
            {
                this.value.SetFullTextFormat(FullTextFormat.None);
                this.value.SetHyphenSymbol();
            }
            else
            {
                this.value.SetFullTextFormat(textFormat);
                this.value.SetValue(value);
            }

            // The caption is set even for zero, with the raw value passed along with the key.
            this.caption.SetText(key, value);
        }

        public void SetValue(int value, FullTextFormat textFormat)
        {
            if (value == 0)
            {
                this.value.SetFullTextFormat(FullTextFormat.None);
                this.value.SetHyphenSymbol();
            }
            else
            {
                this.value.SetFullTextFormat(textFormat);
                this.value.SetValue(value);
            }
        }
    }
}
