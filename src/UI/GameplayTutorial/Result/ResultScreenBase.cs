/*
 * Adds no members to GameplayTutorialContainer and only gives a distinct type.
 */
namespace MW2.UI.GameplayTutorial.Result
{
    public class ResultScreenBase : GameplayTutorialContainer
    {
        public ResultScreenBase()
        {
        }
    }
}
