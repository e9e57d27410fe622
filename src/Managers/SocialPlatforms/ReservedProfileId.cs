namespace MW2.Managers.SocialPlatforms {

    /// <summary>
    /// Indices of the local profiles that have a fixed role.
    /// </summary>
    public static class ReservedProfileId {

        /// <summary>
        /// The profile of the player on this device (the first local profile).
        /// </summary>
        public const int Local = 0;

    }

}
