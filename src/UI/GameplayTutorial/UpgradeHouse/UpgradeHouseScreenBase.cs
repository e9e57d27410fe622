/*
 * Adds no members to GameplayTutorialContainer and only gives a separate type.
 */
namespace MW2.UI.GameplayTutorial.UpgradeHouse
{
    public class UpgradeHouseScreenBase : GameplayTutorialContainer
    {
        public UpgradeHouseScreenBase()
        {
        }
    }
}
