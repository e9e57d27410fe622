/*
 * A distinct container type that adds nothing to GameplayTutorialContainer.
 */
namespace MW2.UI.GameplayTutorial.Skills
{
    public class SkillsScreenBase : GameplayTutorialContainer
    {
        public SkillsScreenBase()
        {
        }
    }
}
