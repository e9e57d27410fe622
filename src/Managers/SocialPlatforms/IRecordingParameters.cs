namespace MW2.Managers.SocialPlatforms {

    /// <summary>
    /// Options a platform takes to record or broadcast the game.
    /// </summary>
    public interface IRecordingParameters {
    }

}
