// Stand-in for Steamworks.NET (Steamworks): the lobby types and calls the scripts use. Steam never runs here, so
// SteamManager.Initialized is false and no callback is ever dispatched; the scripts make these calls only with
// Steam running, so they do nothing.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() => m_SteamID.ToString();
    }

    public struct SteamAPICall_t { }

    public enum EResult { k_EResultOK = 1 }
    public enum ELobbyType { k_ELobbyTypeFriendsOnly = 1 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }

    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);
        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>();
    }

    public static class SteamMatchmaking
    {
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers) => default;
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby) => default;
        public static bool SetLobbyData(CSteamID steamIDLobby, string key, string value) => false;
        public static string GetLobbyData(CSteamID steamIDLobby, string key) => "";
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => default;
    }
}
