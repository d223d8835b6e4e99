// Stand-in for Steamworks.NET (Steamworks): the lobby types and calls the scripts use. Steam never runs here, so
// SteamManager.Initialized is false, no callback is ever dispatched, and a call that would reach Steam throws
// "Steamworks is not initialized." as Steamworks.NET does without Steam.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() => m_SteamID.ToString();
    }

    public struct SteamAPICall_t { public ulong m_SteamAPICall; }

    public enum EResult { k_EResultOK = 1 }
    public enum ELobbyType { k_ELobbyTypeFriendsOnly = 1 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }

    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);
        readonly DispatchDelegate func;
        public Callback(DispatchDelegate func) { this.func = func; }
        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);
    }

    public static class SteamMatchmaking
    {
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers) => throw SteamNotRunning.Error();
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby) => throw SteamNotRunning.Error();
        public static bool SetLobbyData(CSteamID steamIDLobby, string key, string value) => throw SteamNotRunning.Error();
        public static string GetLobbyData(CSteamID steamIDLobby, string key) => throw SteamNotRunning.Error();
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => throw SteamNotRunning.Error();
    }

    static class SteamNotRunning
    {
        internal static Exception Error() => new InvalidOperationException("Steamworks is not initialized.");
    }
}
