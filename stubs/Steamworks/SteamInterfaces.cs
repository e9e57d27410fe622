// Stand-in for Steamworks.NET on a machine with no Steam client: nobody is logged on, there are no friends, stats or avatars, every request fails.
namespace Steamworks {

    public static class SteamUser {

        public static bool BLoggedOn() => false;

        public static CSteamID GetSteamID() => CSteamID.Nil;

        public static void EndAuthSession(CSteamID steamID) { }

        public static SteamAPICall_t RequestEncryptedAppTicket(byte[] pDataToInclude, int cbDataToInclude) => SteamAPICall_t.Invalid;

        public static bool GetEncryptedAppTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket) {
            pcbTicket = 0;
            return false;
        }

    }

    public static class SteamFriends {

        public static string GetPersonaName() => string.Empty;

        public static int GetFriendCount(EFriendFlags iFriendFlags) => 0;

        /// <summary>Nil: there is no friend at any index.</summary>
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) => CSteamID.Nil;

        public static EFriendRelationship GetFriendRelationship(CSteamID steamIDFriend) => EFriendRelationship.k_EFriendRelationshipNone;

        public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend) => EPersonaState.k_EPersonaStateOffline;

        public static string GetFriendPersonaName(CSteamID steamIDFriend) => string.Empty;

        /// <summary>False means the information is already there (Steam's own answer when it can do nothing more).</summary>
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly) => false;

        /// <summary>0: no avatar.</summary>
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) => 0;

        public static bool InviteUserToGame(CSteamID steamIDFriend, string pchConnectString) => false;

    }

    public static class SteamUserStats {

        public static bool SetAchievement(string pchName) => false;

        public static bool ClearAchievement(string pchName) => false;

        public static bool StoreStats() => false;

    }

    public static class SteamUtils {

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight) {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) => false;

    }

    public static class SteamApps {

        /// <summary>Empty: no client to ask.</summary>
        public static string GetCurrentGameLanguage() => string.Empty;

    }

}
