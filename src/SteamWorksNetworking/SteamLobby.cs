/*
 * Connects players through Steam lobbies and Mirror. Hosting creates a friends-only lobby; once it
 * is created, this machine starts a Mirror host and stores its Steam ID in the lobby data. A
 * friend's join request joins the lobby, and on entering, the client uses that ID as the network
 * address. Without Steam, hosting starts a plain Mirror host.
 */
using UnityEngine;
using Steamworks;
using Mirror;

namespace SteamWorksNetworking
{
    public class SteamLobby : MonoBehaviour
    {
        NetworkManager networkManager;

        protected Callback<LobbyCreated_t> lobbyCreated;
        protected Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequested;
        protected Callback<LobbyEnter_t> lobbyEntered;

        const string HostAddressKey = "HostAddress";

        void Start()
        {
            networkManager = NetworkManager.singleton;

            // The callbacks are registered only when Steam is running; without it, none of the
            // handlers below fire.
            if (!SteamManager.Initialized) { return; }

            lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
            gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
            lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        }

        public void HostLobby()
        {
            if (SteamManager.Initialized)
            {
                SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, networkManager.maxConnections);
            }
            else
            {
                networkManager.StartHost();
            }
        }

        void OnLobbyCreated(LobbyCreated_t callback)
        {
            if (callback.m_eResult != EResult.k_EResultOK) { return; }

            networkManager.StartHost();

            SteamMatchmaking.SetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), HostAddressKey, SteamUser.GetSteamID().ToString());
        }

        void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t callback)
        {
            SteamMatchmaking.JoinLobby(callback.m_steamIDLobby);
        }

        void OnLobbyEntered(LobbyEnter_t callback)
        {
            // The host also receives LobbyEnter for its own lobby. An active server marks this
            // machine as the host, which must not start a client.
            if (NetworkServer.active) { return; }

            string hostAddress = SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), HostAddressKey);

            networkManager.networkAddress = hostAddress;
            networkManager.StartClient();
            FindObjectOfType<LobbyButtons>().gameObject.SetActive(false);
        }
    }
}
