using Mirror;
using UnityEngine;

/// <summary>
/// Base networked station that sets up its highlight outline on Start and returns null from both
/// interactions. Its TargetRpc helpers run on the client owning the given connection and change
/// what that player's PlayerControl holds.
/// </summary>
public class Workstation : NetworkBehaviour, IInteractable
{
	public virtual void Start()
	{
		InteractableOutline.Interactable.InitializeHighlight(gameObject);
	}

	public virtual void Update()
	{
	}

	public virtual GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
	{
		return null;
	}

	public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0)
	{
		return null;
	}

	public override void OnStartAuthority()
	{
		base.OnStartAuthority();
	}

	[TargetRpc]
	public void HoldGameObject(NetworkConnection caller, NetworkIdentity gameObjectIdentity)
	{
		caller.identity.GetComponent<PlayerControl>().HoldGameObject(gameObjectIdentity.gameObject);
	}

	[TargetRpc]
	public void DropHoldObject(NetworkConnection caller, NetworkIdentity gameObjectIdentity)
	{
		// The identity argument is not read; the held object is thrown with a value of 0.
		caller.identity.GetComponent<PlayerControl>().ThrowHoldObject(0f);
	}

	[TargetRpc]
	public void DestroyHoldObject(NetworkConnection caller)
	{
		caller.identity.GetComponent<PlayerControl>().DestroyHoldObject();
	}

	[TargetRpc]
	public void DestroyObject(NetworkConnection caller)
	{
		// Does the same as DestroyHoldObject.
		caller.identity.GetComponent<PlayerControl>().DestroyHoldObject();
	}
}
