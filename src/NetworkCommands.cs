/*
 * Relays game actions between clients through the local player's networked object using Mirror.
 * Only the local player's copy stays enabled, and it is stored as the static instance that other
 * scripts call through. A typical call goes from a public wrapper to a [Command] that runs on the
 * server. From there it goes out either as a [ClientRpc] to every client or as a [TargetRpc] to
 * one connection.
 */
using System;
using UnityEngine;
using Mirror;

public class NetworkCommands : NetworkBehaviour
{
    public static NetworkCommands instance;

    public Action LevelCompleted;

    void Start()
    {
        // Remote players' copies are disabled, so instance always refers to the object this client
        // owns.
        if (!isLocalPlayer) { enabled = false; return; }

        instance = this;
    }

    public void ShowNetworkPopup(string text, float time)
    {
        CmdShowNetworkPopup(text, time);
    }

    [Command]
    void CmdShowNetworkPopup(string text, float time)
    {
        RpcShowNetworkPopup(text, time);
    }

    [ClientRpc]
    void RpcShowNetworkPopup(string text, float time)
    {
        PopupNotification.instance.ShowPopup(text, time);
    }

    [TargetRpc]
    public void ShowNetworkPopup(NetworkConnection conn, string text, float time)
    {
        PopupNotification.instance.ShowPopup(text, time);
    }
    [TargetRpc]
    public void ShowWarningText(NetworkConnection conn, string text, float time = 1)
    {
        WarningText.instance.ShowText(text, time);
    }

    public void SpawnNetworkVFX(string name, Vector3 position, int delay = 0)
    {
        CmdSpawnNetworkVFX(name, position, Quaternion.identity, Vector3.one, null, delay);
    }
    public void SpawnNetworkVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent = null, int delay = 0)
    {
        // A parent is sent as its NetworkIdentity rather than a Transform. A parent with no
        // NetworkIdentity arrives as null.
        CmdSpawnNetworkVFX(name, position, rotation, scale, parent != null ? parent.GetComponent<NetworkIdentity>() : null, delay);
    }
    [Command]
    void CmdSpawnNetworkVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, NetworkIdentity parentid, int delay)
    {
        // The server draws a single seed and sends it in the broadcast, so every client passes the
        // same seed to SpawnVFX.
        RpcSpawnNetworkVFX(name, position, rotation, scale, parentid, delay, (uint)UnityEngine.Random.Range(0, int.MaxValue));
    }
    [ClientRpc]
    void RpcSpawnNetworkVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, NetworkIdentity parentid, int delay, uint seed)
    {
        VFXManager.instance.SpawnVFX(name, position, rotation, scale, parentid != null ? parentid.transform : null, delay, seed);
    }

    public void NetworkDestroy(GameObject g)
    {
        CmdNetworkDestroy(g.GetComponent<NetworkIdentity>());
    }

    [Command]
    void CmdNetworkDestroy(NetworkIdentity identity)
    {
        RpcNetworkDestroy(identity);
    }

    [ClientRpc]
    void RpcNetworkDestroy(NetworkIdentity identity)
    {
        // Every client receives this RPC, but only a client that is also the server unspawns and
        // destroys the object.
        if (!isServer) return;
        NetworkServer.UnSpawn(identity.gameObject);
        Destroy(identity.gameObject);
    }

    public void GainAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        CmdSetAuthorityForLocalPlayer(identity);
    }

    [Command]
    void CmdSetAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        if (identity == null) { return; }

        identity.RemoveClientAuthority();
        // Any previous owner is cleared first, then authority goes to the connection of the player
        // whose object ran this command.
        identity.AssignClientAuthority(GetComponent<NetworkIdentity>().connectionToClient);
    }

    public void RemoveAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        CmdRemoveAuthorityForLocalPlayer(identity);
    }
    [Command]
    void CmdRemoveAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        identity.RemoveClientAuthority();
    }

    public void SyncGameToServer()
    {
        CmdSyncGameToServer();
    }
    [Command]
    public void CmdSyncGameToServer()
    {
        Item[] items = FindObjectsOfType<Item>();
        string[] itemCodes = new string[items.Length];
        NetworkIdentity[] itemIdentity = new NetworkIdentity[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            itemCodes[i] = items[i].ItemCode;
            itemIdentity[i] = items[i].GetComponent<NetworkIdentity>();
        }

        // The item list is sent back only to the connection that asked for it.
        RpcSyncGameToServer(connectionToClient, new ItemData(itemCodes, itemIdentity));
    }
    [TargetRpc]
    void RpcSyncGameToServer(NetworkConnection target, ItemData id)
    {
        for (int i = 0; i < id.itemIdentities.Length; i++)
        {
            Debug.Log(id.itemIdentities[i].name + " : " + id.itemCodes[i]);
        }
    }

    public void InvokeLevelCompleted()
    {
        CmdInvokeLevelCompleted();
    }
    [Command]
    public void CmdInvokeLevelCompleted()
    {
        RpcInvokeLevelCompleted();
    }
    [ClientRpc]
    public void RpcInvokeLevelCompleted()
    {
        // Each client answers the broadcast by sending its own name and stats through its local
        // instance. The server then relays them to every client's GameManager.
        instance.CmdSendPlayerStats(SaveData.instance.playerPrefs.Name, SaveData.instance.playerStats);
        instance.LevelCompleted?.Invoke();
    }

    [Command]
    void CmdSendPlayerStats(string name, PlayerStats stats)
    {
        RpcSendPlayerStats(name, stats);
    }

    [ClientRpc]
    void RpcSendPlayerStats(string name, PlayerStats stats)
    {
        GameManager.instance.UpdatePlayerStats(name, stats);
    }
}
