namespace MW2.UI.GameplayTutorial
{
    using MW2.UI.Gameplay;

    /// <summary>
    /// Shared base of the tutorial windows shown over a battle.
    /// </summary>
    public class GameplayTutorialContainer : GameplayContainer
    {
    }
}
