/*
 * Fills a drag hint with a skill's icon, fetched at the configured size, and the skill's tip text
 * for dragging.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers.Input;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

using Manager = MW2.Managers.Input.Manager;

namespace MW2.Gameplay.HUD.Components
{
    public class DragTipComponent : WindowComponent
    {
        public ImageComponent icon;
        public IconSize iconSize;
        public TextComponent text;

        public void SetInfo(MW2.Database.EnergySkills.SkillData skillData)
        {
            // iconSize selects which icon variant GetIcon returns for this hint.
            this.icon.SetImage(skillData.GetIcon(this.iconSize));
            this.text.SetText(skillData.keyTipOnDrag);
        }
    }
}
