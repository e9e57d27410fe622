/*
 * A separate container type that adds nothing to GameplayTutorialContainer.
 */
namespace MW2.UI.GameplayTutorial.PercentChooser
{
    public class PercentChooserScreenBase : GameplayTutorialContainer
    {
        public PercentChooserScreenBase()
        {
        }
    }
}
