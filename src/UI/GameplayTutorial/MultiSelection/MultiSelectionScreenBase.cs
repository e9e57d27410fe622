/*
 * Declares its own container type with no members beyond GameplayTutorialContainer.
 */
namespace MW2.UI.GameplayTutorial.MultiSelection
{
    public class MultiSelectionScreenBase : GameplayTutorialContainer
    {
        public MultiSelectionScreenBase()
        {
        }
    }
}
