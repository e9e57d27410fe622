/*
 * Adds no members to GameplayTutorialContainer and only defines a distinct type.
 */
namespace MW2.UI.GameplayTutorial.TowerCatch
{
    public class TowerCatchScreenBase : GameplayTutorialContainer
    {
        public TowerCatchScreenBase()
        {
        }
    }
}
