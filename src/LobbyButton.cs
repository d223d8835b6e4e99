    /*
     * A Button that also shows a lobby's name and its player count against the manager's maximum,
     * for example "2/4".
     */
    using Steamworks;
using Mirror;
    using UnityEngine;
    using UnityEngine.UI;

    public class LobbyButton : Button
    {
        public TMPro.TextMeshProUGUI LobbyName;
        public TMPro.TextMeshProUGUI PlayerCount;

        public void SetLobbyName(string name) 
        {
            LobbyName.text = name;
        }

        // Steam MatchMaking
        public void SetPlayerCount(uint count) 
        {
            PlayerCount.text = count.ToString() + "/" + NetworkManager.singleton.maxConnections;
        }
    }
