// Stand-in for Steamworks.NET: the call results the game waits for (they never arrive without a Steam client).
namespace Steamworks {

    public struct EncryptedAppTicketResponse_t {
        public EResult m_eResult;
    }

    public struct PersonaStateChange_t {
        public ulong m_ulSteamID;
    }

}
