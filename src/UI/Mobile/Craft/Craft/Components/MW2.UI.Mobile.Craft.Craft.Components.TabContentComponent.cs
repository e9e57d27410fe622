/*
 * Base for the content panels shown under each craft tab. The default SetInfo does nothing, and
 * subclasses override it to fill in hero or skill details.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using MW2.Database.EnergySkills;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.MainMenu.Components.MpRating;

namespace MW2.UI.Mobile.Craft.Craft.Components {
    public abstract class TabContentComponent : WindowComponent {

        public virtual void SetInfo(IProfile profile, ProfileHero profileHero, int skillSlotIndex) {
        }

    }
}
