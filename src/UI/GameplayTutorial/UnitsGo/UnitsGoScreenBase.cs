/*
 * A distinct container type with nothing beyond GameplayTutorialContainer.
 */
namespace MW2.UI.GameplayTutorial.UnitsGo
{
    public class UnitsGoScreenBase : GameplayTutorialContainer
    {
        public UnitsGoScreenBase()
        {
        }
    }
}
