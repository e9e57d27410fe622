/*
 * A separate container type with no members beyond GameplayTutorialContainer.
 */
namespace MW2.UI.GameplayTutorial.Smithy
{
    public class SmithyScreenBase : GameplayTutorialContainer
    {
        public SmithyScreenBase()
        {
        }
    }
}
