/*
 * Shows one row of a skill's upgrade table: its caption, the current value and, when a next level
 * exists and showDelta is on, the signed change to that level. Even rows get a background.
 */
using MW2.Database;
using MW2.Database.EnergySkills;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Craft.Craft.Components {
    public class SkillParameterItemComponent : WindowComponent {

        public TextComponent caption;
        public TextComponent value;
        public ImageComponent evenBack;

        public bool showDelta = true;

        public void SetInfo(HeroSlotSkillInfo.UpgradeDescription currentItem, HeroSlotSkillInfo.UpgradeDescription nextItem, bool even) {
            this.caption.SetText(currentItem.keyCaption);
            if (this.evenBack != null) this.evenBack.ShowHide(even, AppearanceParameters.Default().ReplaceForced(true));
            var currentValue = currentItem.gdValue.Get();
            var nextValue = (nextItem != null) ? nextItem.gdValue.Get() : 0f; 
            var deltaValue = (nextValue - currentValue);
            if (this.showDelta == false) {
                deltaValue = 0f;
            }

            // The no-change text is used when there is no next level, when showDelta is off, or
            // when the values are equal. Current 10 with next 12 gives delta 2, shown as "+2";
            // next 7 gives "-3".
            if (nextItem == null || deltaValue == 0f) {
                this.value.SetText(currentItem.keyValueNoChange, currentValue);
            } else {
                this.value.SetText(currentItem.keyValue, currentValue, deltaValue > 0f ? string.Format("+{0}", deltaValue) : string.Format("-{0}", Mathf.Abs(deltaValue)));
            }
        }

    }
}
