/*
 * Sits on the network manager object and holds the chosen transport. HostLobby makes that
 * transport Mirror's active one and starts hosting on it; Steam hosting goes through SteamLobby,
 * which creates the Steam lobby or, without Steam, starts a plain host.
 */
using Mirror;
using SteamWorksNetworking;
using UnityEngine;

public class BelveliaMatchmaking : MonoBehaviour
{
    public TransportType transport;

    public void HostLobby()
    {
        switch (transport)
        {
            case TransportType.Local:
                UseTransport(GetComponent<TelepathyTransport>());
                NetworkManager.singleton.StartHost();
                break;
            case TransportType.EOS:
                GetComponentInChildren<EpicTransport.EOSSDKComponent>().enabled = true;
                UseTransport(GetComponent<EpicTransport.EosTransport>());
                NetworkManager.singleton.StartHost();
                break;
            case TransportType.Steam:
                UseTransport(GetComponent<Mirror.FizzySteam.FizzySteamworks>());
                FindObjectOfType<SteamLobby>().HostLobby();
                break;
        }
    }

    void UseTransport(Transport chosen)
    {
        chosen.enabled = true;
        NetworkManager.singleton.transport = chosen;
        Transport.activeTransport = chosen;
    }
}
