/*
 * Lets a player pin a held item onto the station and pick it up again later. Pinning takes two
 * steps: Interact drops the held object and waits for the player's throw callback, then PinItem
 * snaps the item to the station on every client. Picking the item up fires its hold callback,
 * which runs RemovePin to clear pinnedItem everywhere.
 */
using Mirror;
using UnityEngine;

public class PinStation : Workstation
{
    public NetworkIdentity pinnedItem;//Same functionality as argument

    GameObject user;

    public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
    {
        NetworkIdentity identity = caller.GetComponent<NetworkIdentity>();
        if(pinnedItem == null && parameters != null && parameters[0] != null)
        {
            // The item is not pinned yet. PinItem runs when the player's throw callback fires.
            DropHoldObject(identity.connectionToClient, parameters[0].GetComponent<NetworkIdentity>());
            user = caller;
            identity.GetComponent<PlayerControl>().OnThrowHoldObjectCallback += PinItem;
        }
        else if(pinnedItem != null && parameters == null)
        {
            // RemovePin is hooked before the hold request, so the pickup releases the pin.
            pinnedItem.GetComponent<CraftingItem>().OnHoldServerCallback += RemovePin;
            HoldGameObject(identity.connectionToClient, pinnedItem);
        }
        else if(pinnedItem != null)
        {
            NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Something is already pinned here");
        }
        else if(parameters == null)
        {
            NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Need something in order to pin here");
        }
        return null;
    }

    [ClientRpc]
    public void RpcPinItem(NetworkIdentity itemIdentity)
    {
        itemIdentity.transform.position = transform.position;
        itemIdentity.transform.rotation = transform.rotation;
        itemIdentity.GetComponent<Rigidbody>().isKinematic = true;
        // pinnedItem is assigned here on each client, not in PinItem.
        pinnedItem = itemIdentity;
    }

    public void PinItem(GameObject item)
    {
        user.GetComponent<PlayerControl>().OnThrowHoldObjectCallback -= PinItem;
        RpcPinItem(item.GetComponent<NetworkIdentity>());
        user = null;
        // From this point, picking the item up releases the pin.
        item.GetComponent<CraftingItem>().OnHoldServerCallback += RemovePin;
    }

    public void RemovePin(PlayerControl pc, NetworkIdentity holdIdentity)
    {
        if (pinnedItem)
        {
            pinnedItem.GetComponent<CraftingItem>().OnHoldServerCallback -= RemovePin;
        }
        RpcRemovePin();
    }

    [ClientRpc]
    public void RpcRemovePin()
    {
        pinnedItem = null;
    }
}
