// Stand-in for Steamworks.NET: the result and state enums the game and src/Steamworks use (values as Steam defines them).
using System;

namespace Steamworks {

    public enum EResult {
        k_EResultOK = 1,
        k_EResultNoConnection = 3,
        k_EResultLimitExceeded = 25,
    }

    public enum EPersonaState {
        k_EPersonaStateOffline = 0,
        k_EPersonaStateOnline = 1,
    }

    [Flags]
    public enum EFriendFlags {
        k_EFriendFlagImmediate = 0x04,
        k_EFriendFlagFriendshipRequested = 0x80,
    }

    public enum EFriendRelationship {
        k_EFriendRelationshipNone = 0,
        k_EFriendRelationshipRequestRecipient = 2,
        k_EFriendRelationshipFriend = 3,
        k_EFriendRelationshipRequestInitiator = 4,
    }

    public enum ECheckFileSignature { }

    public enum EBroadcastUploadResult { }

}
