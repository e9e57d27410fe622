/*
 * A hero list item with a selection highlight, which SetSelectedState shows or hides through
 * selectionContainer using forced replacement.
 */
using MW2.UI.Mobile.MainMenu.Components.Heroes;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer.HeroChooser.Components
{
    public class HeroesChooserItemComponent : HeroItemComponent
    {
        public WindowComponent selectionContainer;

        public void SetSelectedState(bool state)
        {
            this.selectionContainer.ShowHide(state, AppearanceParameters.Default().ReplaceForced(true));
        }
    }
}
