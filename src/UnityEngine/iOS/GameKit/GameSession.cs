/*
 * Bridges game session features between native code and managed callers through one-shot
 * callbacks. Each operation has a private static slot for the caller's Action. A matching static
 * method marked MonoPInvokeCallback is what native code calls with the result; it invokes the
 * stored Action once and then clears the slot, so a repeated native reply finds nothing to call.
 * The public operations have empty bodies, IsGameSessionApiAvailable reports false, and
 * GetCurrentPlayers returns an empty string, so no slot gets filled and callers' Actions are not
 * invoked.
 */
using AOT;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

namespace UnityEngine.iOS.GameKit
{
    public class UnityGameSession
    {
    private delegate void CloudPlayerIdDelegate(bool success, string playerId);
    public delegate void CreateSessionDelegate(bool success, string sessionId);

    private delegate void InviteCompletedDelegate(bool success, string[] recipients);
    /// <summary>
    /// Cdecl matches the native caller's convention. SizeParamIndex 7 tells the marshaller to size
    /// both string arrays from count, which is the eighth parameter (zero-based index 7).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void LoadingSessionDelegate(bool success, string sessionId, string title, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 7)] string[] playerIds, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 7)] string[] playerNames, string owner, int maxPlayers, long count);

    /// <summary>
    /// Here both arrays are sized from count at zero-based index 3.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void LoadingSessionsDelegate(bool success, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 3)] string[] sessionIds, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 3)] string[] titles, long count);
    private delegate void SharingUrlDelegate(bool success, string url);

        public UnityGameSession() { }
        /// <summary>
        /// Pending caller callbacks, one per operation, read and cleared only by the matching
        /// native entry points below.
        /// </summary>
        private static Action<bool, string> createSessionCallback;
        private static Action<bool, string[], string[]> loadingSessionsCallback;
        private static Action<bool, string, string, string[], string[], string, int> loadingSessionCallback;
        private static Action<bool, string> cloudPlayerCallback;
        private static Action<bool, string> sharingUrlCallback;
        private static Action<bool, string[]> inviteCallback;

        /// <summary>
        /// MonoPInvokeCallback lets ahead-of-time compilation expose this static method to native
        /// code as a function pointer.
        /// </summary>
        [MonoPInvokeCallback(typeof(CreateSessionDelegate))]
        public static void CreateSessionCallback(bool success, string sessionId)
        {
            if (createSessionCallback != null)
            {
                createSessionCallback(success, sessionId);
                createSessionCallback = null;
            }
        }

        [MonoPInvokeCallback(typeof(LoadingSessionsDelegate))]
        public static void LoadingSessionsCallback(bool success, string[] sessionIds, string[] titles, long count)        {
            if (loadingSessionsCallback != null)
            {
                loadingSessionsCallback(success, sessionIds, titles);
                loadingSessionsCallback = null;
            }
        }

        /// <summary>
        /// The trailing count is dropped in the same way, and the other seven values are forwarded.
        /// </summary>
        [MonoPInvokeCallback(typeof(LoadingSessionDelegate))]
        public static void LoadingSessionCallback(bool success, string sessionId, string title, string[] playerIds, string[] playerNames, string owner, int maxPlayers, long count)
        {
            if (loadingSessionCallback != null)
            {
                loadingSessionCallback(success, sessionId, title, playerIds, playerNames, owner, maxPlayers);
                loadingSessionCallback = null;
            }
        }

        [MonoPInvokeCallback(typeof(CloudPlayerIdDelegate))]
        public static void CloudPlayerIdCallback(bool success, string playerId)
        {
            if (cloudPlayerCallback != null)
            {
                cloudPlayerCallback(success, playerId);
                cloudPlayerCallback = null;
            }
        }

        [MonoPInvokeCallback(typeof(SharingUrlDelegate))]
        public static void SharingUrlCallback(bool success, string url)
        {
            if (sharingUrlCallback != null)
            {
                sharingUrlCallback(success, url);
                sharingUrlCallback = null;
            }
        }

        [MonoPInvokeCallback(typeof(InviteCompletedDelegate))]
        public static void InviteCompletedCallback(bool success, string[] recipients)
        {
            if (inviteCallback != null)
            {
                inviteCallback(success, recipients);
                inviteCallback = null;
            }
        }

        public static void CreateGameSession(string title, int maxPlayers, Action<bool, string> callback)
        {
        }

        public static void GetCloudPlayerID(Action<bool, string> callback)
        {

        }
        public static void InviteToCurrentGameSession(string message, string attach, Action<bool, string[]> callback)
        {
        }

        /// <summary>
        /// Callers can check this before using the other operations; here it is always false.
        /// </summary>
        public static bool IsGameSessionApiAvailable()
        {
            return false;
        }

        public static void LoadSessions(Action<bool, string[], string[]> callback)
        {
        }

        public static void LoadSession(string sessionID, Action<bool, string, string, string[], string[], string, int> callback)
        {

        }

        public static string GetCurrentPlayers()
        {
            return string.Empty;
        }

        public static void RemoveSession(string sessionID)
        {

        }

        public static void RemoveAllSessions()
        {
        }

        public static void GetCurrentGameSessionSharingUrl(Action<bool, string> callback)
        {

        }
    }
}
