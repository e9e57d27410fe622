// Stand-in for Steamworks.NET on a machine with no Steam client: no app id is assigned, Init fails, no call ever completes.
using System;
using System.Text;

namespace Steamworks {

    public static class SteamAPI {

        /// <summary>False: no app id is assigned and no client would relaunch the game.</summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => false;

        /// <summary>False: there is no Steam client to connect to.</summary>
        public static bool Init() => false;

        public static void Shutdown() { }

        /// <summary>Nothing to dispatch: no call ever completes.</summary>
        public static void RunCallbacks() { }

    }

    public static class SteamClient {

        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { }

    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    /// <summary>The managed struct layouts match (there is no native library to check against).</summary>
    public static class Packsize {
        public static bool Test() => true;
    }

    public static class DllCheck {
        public static bool Test() => true;
    }

    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    public class CallbackIdentityAttribute : Attribute {

        public int Identity { get; }

        public CallbackIdentityAttribute(int callbackNum) {
            this.Identity = callbackNum;
        }

    }

    public struct AppId_t {

        public static readonly AppId_t Invalid = new AppId_t(0u);

        public uint m_AppId;

        public AppId_t(uint value) {
            this.m_AppId = value;
        }

    }

    public struct SteamAPICall_t {

        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0UL);

        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) {
            this.m_SteamAPICall = value;
        }

    }

    public struct CSteamID {

        public static readonly CSteamID Nil = new CSteamID(0UL);

        public ulong m_SteamID;

        public CSteamID(ulong id) {
            this.m_SteamID = id;
        }

        public static explicit operator CSteamID(ulong value) => new CSteamID(value);

        public static explicit operator ulong(CSteamID id) => id.m_SteamID;

        public override string ToString() => this.m_SteamID.ToString();

    }

    /// <summary>Waits for the result of an asynchronous Steam call; with no client none arrives, so func is never called.</summary>
    public sealed class CallResult<T> {

        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private CallResult() { }

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>();

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null) { }

    }

    /// <summary>Listens for a broadcast Steam callback; with no client none arrives, so func is never called.</summary>
    public sealed class Callback<T> {

        public delegate void DispatchDelegate(T param);

        private Callback() { }

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>();

    }

}
