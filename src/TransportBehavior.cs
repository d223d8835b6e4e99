/*
 * Base for moving networked transports. Start schedules InitializeTransport after about one
 * frame's delay, where the server hands client authority to the first room player. The two helpers
 * forward authority changes only on a server instance that holds authority.
 */
using UnityEngine;
using Mirror;

public class TransportBehavior : NetworkBehaviour
{
    public virtual void Start()
    {
        Invoke("InitializeTransport", Time.deltaTime);
    }
    
    void InitializeTransport()
    {
        if(isServer)
        {
            GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
        }
    }

    public void RemoveAuthority(NetworkIdentity identity)
    {
        if (isServer && hasAuthority)
        {
            NetworkCommands.instance.RemoveAuthorityForLocalPlayer(identity);
        }
    }

    public void GetAuthority(NetworkIdentity identity)
    {
        if (isServer && hasAuthority)
        {
            NetworkCommands.instance.GainAuthorityForLocalPlayer(identity);
        }
    }
}
