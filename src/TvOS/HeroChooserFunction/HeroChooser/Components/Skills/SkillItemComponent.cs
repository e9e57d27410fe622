/*
 * Displays one skill as a list row: SetInfo fills the icon with the skill's normal-size icon and
 * sets the header and description texts from the given SkillData.
 */
using MW2.Database;
using MW2.Database.EnergySkills;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.TvOS.HeroChooserFunction.HeroChooser.Components.Skills {

    public class SkillItemComponent : WindowComponent {

        public ImageComponent icon;
        public TextComponent header;
        public TextComponent description;
        
        public void SetInfo(SkillData info) {

            this.icon.SetImage(info.GetIcon(IconSize.Normal));
            this.header.SetText(info.title);
            this.description.SetText(info.description);

        }

    }

}
