/*
 * Base for components carrying an interaction id, 1 by default.
 */
using UnityEngine;

public abstract class SubInteractable : MonoBehaviour
{
    public int interactId = 1;
}
