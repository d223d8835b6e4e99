/*
 * Non-networked IInteractable whose Interact and UnInteract both return null, left virtual for
 * subclasses to override.
 */
using UnityEngine;

public class InteractableObject : MonoBehaviour, IInteractable
{
	public virtual GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
	{
		return null;
	}

	public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0)
	{
		return null;
	}
}
