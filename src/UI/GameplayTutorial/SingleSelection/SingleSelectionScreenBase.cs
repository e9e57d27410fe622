/*
 * A distinct container type with no members beyond GameplayTutorialContainer.
 */
namespace MW2.UI.GameplayTutorial.SingleSelection
{
    public class SingleSelectionScreenBase : GameplayTutorialContainer
    {
        public SingleSelectionScreenBase()
        {            
        }
    }
}
