namespace MW2 {

    /// <summary>
    /// Fixed settings of the game.
    /// </summary>
    public static class Config {

        public static class Gameplay {

            /// <summary>
            /// Seconds of real time that must pass between two unit moves ordered by input.
            /// </summary>
            public const float INPUT_UNITS_MOVE_DELTA_MIN = 0.1f;

        }

        public static class Support {

            /// <summary>
            /// mailto link: {0} address, {1} subject, {2} body.
            /// </summary>
            public const string EMAIL_STRING = "mailto:{0}?subject={1}&body={2}";

            /// <summary>
            /// Localization key of the mail body; its parameters are the user id, the version and
            /// the device model.
            /// </summary>
            public const string EMAIL_BODY = "Mail.support.body";

        }

        /// <summary>
        /// Localization keys of the chest push notifications. A *_COUNT key holds how many text
        /// variants there are; the header and body keys take the variant number (1..count).
        /// </summary>
        public static class PushNotifications {

            public const string CHESTS_SLOT_COUNT = "PushNotifications|ChestSlot|Count";
            public const string CHESTS_SLOT_READY_HEADER = "PushNotifications|ChestSlot|Header{0}";
            public const string CHESTS_SLOT_READY_BODY = "PushNotifications|ChestSlot|Body{0}";

            public const string CHESTS_FREE_COUNT = "PushNotifications|ChestFree|Count";
            public const string CHESTS_FREE_READY_HEADER = "PushNotifications|ChestFree|Header{0}";
            public const string CHESTS_FREE_READY_BODY = "PushNotifications|ChestFree|Body{0}";

            public const string CHESTS_WINS_COUNT = "PushNotifications|ChestWins|Count";
            public const string CHESTS_WINS_READY_HEADER = "PushNotifications|ChestWins|Header{0}";
            public const string CHESTS_WINS_READY_BODY = "PushNotifications|ChestWins|Body{0}";

        }

    }

}
