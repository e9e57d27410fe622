/*
 * Adds no members to GameplayTutorialContainer and only defines its own type.
 */
namespace MW2.UI.GameplayTutorial.SkillsEnergy
{
    public class SkillsEnergyScreenBase : GameplayTutorialContainer
    {
        public SkillsEnergyScreenBase()
        {
        }
    }
}
