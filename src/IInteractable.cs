/*
 * Interact and undo contract: the caller, extra objects, and an id defaulting to 0.
 */
using UnityEngine;

public interface IInteractable
{
    GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0);
    GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0);
}
