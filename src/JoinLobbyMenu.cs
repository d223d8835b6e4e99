    /*
     * Drives the join screen. On enable it shows the page for the selected transport, prefills the
     * last saved address and listens for client connect and disconnect events. Joining saves the
     * typed text, starts a client and locks the Join and Back buttons until one of those events
     * unlocks them; a successful connect also hides the address page. Disabling unsubscribes and
     * hides all three pages.
     */
    using System.Net;
using Mirror;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class JoinLobbyMenu : MonoBehaviour
    {
        [SerializeField]
        GameNetworkManager networkManager = null;
        [SerializeField]
        GameObject LocalPage = null;
        [SerializeField]
        GameObject EOSPage = null;
        [SerializeField]
        GameObject SteamPage = null;

        [SerializeField]
        TMPro.TMP_InputField TextField = null;
        [SerializeField]
        Button JoinButton = null;
        [SerializeField]
        Button BackButton = null;

        [SerializeField]
        GameObject IPPage = null;

        private void OnEnable()
        {
            // Falls back to the running singleton when no manager was set in the inspector.
            if (networkManager == null)
            {
                networkManager = NetworkManager.singleton as GameNetworkManager;
            }
            switch (networkManager.GetComponent<BelveliaMatchmaking>().transport)
            {
                case TransportType.Local:
                    LocalPage.SetActive(true);
                    break;
                case TransportType.EOS:
                    EOSPage.SetActive(true);
                    break;
                case TransportType.Steam:
                    SteamPage.SetActive(true);
                    break;
                default:
                    break;
            }
            GameNetworkManager.OnClientConnected += HandleClientConnected;
            GameNetworkManager.OnClientDisconnected += HandleClientDisconnected;
            TextField.text = SaveData.instance.playerPrefs.LastIPv4Used;
        }

        private void OnDisable()
        {
            GameNetworkManager.OnClientConnected -= HandleClientConnected;
            GameNetworkManager.OnClientDisconnected -= HandleClientDisconnected;

            // Hides every page so the next OnEnable shows only the one for the current transport.
            LocalPage.SetActive(false);
            EOSPage.SetActive(false);
            SteamPage.SetActive(false);
        }

        public void JoinLobby()
        {
            string ipAddress = TextField.text;
            if (networkManager == null)
            {
                networkManager = NetworkManager.singleton as GameNetworkManager;
            }
            // Only the exact text "localhost" is swapped for this machine's IPv4 address. The raw
            // typed text, not the resolved address, is what gets saved.
            networkManager.networkAddress = ipAddress == "localhost" ? networkManager.GetLocalIPv4() : ipAddress;
            SaveIPAddress();
            networkManager.StartClient();
            Debug.Log("IP:" + networkManager.networkAddress);
            // The buttons stay locked until HandleClientConnected or HandleClientDisconnected
            // runs, which keeps a second join from starting while one is pending.
            JoinButton.interactable = false;
            BackButton.interactable = false;
        }

        void HandleClientConnected()
        {
            JoinButton.interactable = true;
            BackButton.interactable = true;
            IPPage.SetActive(false);
        }

        void HandleClientDisconnected()
        {
            JoinButton.interactable = true;
            BackButton.interactable = true;
        }

        public void SaveIPAddress()
        {
            SaveData.instance.playerPrefs.LastIPv4Used = TextField.text;
            SaveData.instance.playerPrefs.SaveData();
        }
    }
