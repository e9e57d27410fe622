/*
 * Enumerations for the Chartboost SDK: click failure causes, kinds of level reported and status
 * bar handling.
 */
namespace ChartboostSDK {

    public enum CBClickError {

        UriInvalid = 0,
        UriUnrecognized = 1,
        AgeGateFailure = 2,
        Internal = 3

    }

    /// <summary>
    /// Starts at 1, so default(CBLevelType), which is 0, matches no named member.
    /// </summary>
    public enum CBLevelType {

        HIGHEST_LEVEL_REACHED = 1,
        CURRENT_AREA = 2,
        CHARACTER_LEVEL = 3,
        OTHER_SEQUENTIAL = 4,
        OTHER_NONSEQUENTIAL = 5

    }

    public enum CBStatusBarBehavior {

        Ignore = 0,
        RespectButtons = 1,
        Respect = 2

    }

}
