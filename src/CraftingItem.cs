/*
 * Lets a player pick up and drop a networked item. Each action first changes local state and
 * raises a local event, then sends a command so the server raises its own callback with the
 * sender's PlayerControl and the item's identity. Picking up is done by Hold, which Interact
 * reaches only for a PlayerControl caller whose first parameter is null. Drop turns the collider
 * back on, while Hold defers turning it off until authority arrives.
 */
using System;
using Mirror;
using UnityEngine;

public class CraftingItem : NetworkMovable, IInteractable, IHoldable
{
	public virtual GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
	{
		// The parameters array must be non-null and hold at least one element, because slot zero
		// is read before the caller check.
		if (parameters[0] == null && caller.GetComponent<PlayerControl>())
		{
			return Hold(caller);
		}
		return null;
	}

	public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0)
	{
		return null;
	}

	public virtual GameObject Hold(GameObject caller)
	{
		caller.GetComponent<PlayerControl>().SetHoldObject(gameObject);
		// The collider is not disabled here but when this client next gains authority over the
		// item.
		OnAuthorityStart += DisableCollider;
		OnHold?.Invoke(caller.GetComponent<PlayerControl>());
		CmdHoldServerCallback(caller.GetComponent<NetworkIdentity>(), GetComponent<NetworkIdentity>());
		return gameObject;
	}

	/// <summary>
	/// Only the item's identity is sent on; the server finds the holder from the connection that
	/// sent the command, not from an argument.
	/// </summary>
	public void CmdHoldServerCallback(NetworkIdentity identity, NetworkIdentity holdidentity)
	{
		CmdHoldServer(holdidentity);
	}

	[Command(requiresAuthority = false)]
	private void CmdHoldServer(NetworkIdentity holdidentity, NetworkConnectionToClient sender = null)
	{
		// Because requiresAuthority is false, any client may send this, so sender is the only
		// reliable holder; with no sender or no player object nothing is raised.
		if (sender == null || sender.identity == null)
		{
			return;
		}
		OnHoldServerCallback?.Invoke(sender.identity.GetComponent<PlayerControl>(), holdidentity);
	}

	public virtual GameObject Drop(GameObject caller)
	{
		EnableCollider();
		OnDropped?.Invoke(caller.GetComponent<PlayerControl>());
		CmdDroppedServerCallback(caller.GetComponent<NetworkIdentity>(), GetComponent<NetworkIdentity>());
		return gameObject;
	}

	/// <summary>
	/// Mirrors CmdHoldServerCallback: the server identifies the dropper from the sending
	/// connection.
	/// </summary>
	public void CmdDroppedServerCallback(NetworkIdentity identity, NetworkIdentity holdidentity)
	{
		CmdDroppedServer(holdidentity);
	}

	[Command(requiresAuthority = false)]
	private void CmdDroppedServer(NetworkIdentity holdidentity, NetworkConnectionToClient sender = null)
	{
		if (sender == null || sender.identity == null)
		{
			return;
		}
		OnDroppedServerCallback?.Invoke(sender.identity.GetComponent<PlayerControl>(), holdidentity);
	}

	public Action<PlayerControl> OnHold;

	public Action<PlayerControl, NetworkIdentity> OnHoldServerCallback;

	public Action<PlayerControl> OnDropped;

	public Action<PlayerControl, NetworkIdentity> OnDroppedServerCallback;
}
