using System;
using Mirror;
using UnityEngine;

public class CraftingItem : NetworkMovable, IInteractable, IHoldable
{
	public virtual GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
	{
		bool flag = parameters[0] == null && caller.GetComponent<PlayerControl>();
		GameObject result;
		if (flag)
		{
			result = this.Hold(caller);
		}
		else
		{
			result = null;
		}
		return result;
	}

	public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0)
	{
		return null;
	}

	public virtual GameObject Hold(GameObject caller)
	{
		caller.GetComponent<PlayerControl>().SetHoldObject(base.gameObject);
		this.OnAuthorityStart += this.DisableCollider;
		Action<PlayerControl> onHold = this.OnHold;
		if (onHold != null)
		{
			onHold(caller.GetComponent<PlayerControl>());
		}
		this.CmdHoldServerCallback(caller.GetComponent<NetworkIdentity>(), base.GetComponent<NetworkIdentity>());
		return base.gameObject;
	}

	public void CmdHoldServerCallback(NetworkIdentity identity, NetworkIdentity holdidentity)
	{
		this.CmdHoldServer(holdidentity);
	}

	[Command(requiresAuthority = false)]
	private void CmdHoldServer(NetworkIdentity holdidentity, NetworkConnectionToClient sender = null)
	{
		if (sender == null || sender.identity == null)
		{
			return;
		}
		Action<PlayerControl, NetworkIdentity> onHoldServerCallback = this.OnHoldServerCallback;
		if (onHoldServerCallback != null)
		{
			onHoldServerCallback(sender.identity.GetComponent<PlayerControl>(), holdidentity);
		}
	}

	public virtual GameObject Drop(GameObject caller)
	{
		this.EnableCollider();
		Action<PlayerControl> onDropped = this.OnDropped;
		if (onDropped != null)
		{
			onDropped(caller.GetComponent<PlayerControl>());
		}
		this.CmdDroppedServerCallback(caller.GetComponent<NetworkIdentity>(), base.GetComponent<NetworkIdentity>());
		return base.gameObject;
	}

	public void CmdDroppedServerCallback(NetworkIdentity identity, NetworkIdentity holdidentity)
	{
		this.CmdDroppedServer(holdidentity);
	}

	[Command(requiresAuthority = false)]
	private void CmdDroppedServer(NetworkIdentity holdidentity, NetworkConnectionToClient sender = null)
	{
		if (sender == null || sender.identity == null)
		{
			return;
		}
		Action<PlayerControl, NetworkIdentity> onDroppedServerCallback = this.OnDroppedServerCallback;
		if (onDroppedServerCallback != null)
		{
			onDroppedServerCallback(sender.identity.GetComponent<PlayerControl>(), holdidentity);
		}
	}

	public Action<PlayerControl> OnHold;

	public Action<PlayerControl, NetworkIdentity> OnHoldServerCallback;

	public Action<PlayerControl> OnDropped;

	public Action<PlayerControl, NetworkIdentity> OnDroppedServerCallback;
}
