/*
 * Adds no members to GameplayTutorialContainer and only defines a separate type.
 */
namespace MW2.UI.GameplayTutorial.Morale
{
    public class MoraleScreenBase : GameplayTutorialContainer
    {
        public MoraleScreenBase()
        {
        }
    }
}
