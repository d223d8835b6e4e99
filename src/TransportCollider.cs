/*
 * Trigger volume that tracks riders (root objects carrying PlayerControl or NetworkMovable),
 * raises OnObjectEnter and OnObjectExit, and moves riders by the platform's displacement in
 * UpdateCollider. Rigidbody riders are moved only where the parent TransportBehavior has
 * authority, which then pushes their position through NetworkMovable. Players move through their
 * character controller on every instance. A held item leaves the list through its
 * OnHoldServerCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

[RequireComponent(typeof(Collider))]
public class TransportCollider : MonoBehaviour
{
    public Vector3 lastPosition;
    public List<GameObject> affectedObjects;

    public System.Action<GameObject> OnObjectEnter;
    public System.Action<GameObject> OnObjectExit;

    private void Awake()
    {
        affectedObjects = new List<GameObject>();
        lastPosition = transform.position;
    }

    void Start()
    {

    }

    public void UpdateCollider(Vector3 movement)
    {
        // Drops riders destroyed since the last move.
        affectedObjects.RemoveAll(o => o == null);
        foreach(GameObject g in affectedObjects)
        {
            if(GetComponentInParent<TransportBehavior>().hasAuthority)
            {
                if (g.GetComponent<Rigidbody>())
                {
                    Rigidbody r = g.GetComponent<Rigidbody>();
                    Transform t = g.transform;
                    // Moves the transform first, then passes the same position to MovePosition.
                    r.MovePosition(t.position += movement);
                    //Send to all non authoritative clients
                    g.GetComponent<NetworkMovable>().SetPosition(g.transform.position);
                }
            }
            
            if(g.GetComponent<PlayerControl>())
            {
                g.GetComponent<PlayerMovement>().controller.Move(movement);
            }
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        // Riders are keyed by root object, so a rider with several colliders is added only once.
        if (!affectedObjects.Contains(other.transform.root.gameObject))
        {

            if (other.GetComponentInParent<PlayerControl>() || other.GetComponentInParent<NetworkMovable>())
            {
                if (other.GetComponentInParent<NetworkMovable>())
                {
                    if(GetComponentInParent<TransportBehavior>().hasAuthority)
                    {
                        // Authority over the item lets this instance move its rigidbody in
                        // UpdateCollider.
                        GetComponentInParent<TransportBehavior>().GetAuthority(other.GetComponentInParent<NetworkIdentity>());
                        if (other.GetComponentInParent<CraftingItem>())
                        {
                            // Picking the item up removes it from the riders.
                            other.GetComponentInParent<CraftingItem>().OnHoldServerCallback += RemoveObjectCallback;
                        }
                    }
                }
                affectedObjects.Add(other.transform.root.gameObject);
                OnObjectEnter?.Invoke(other.transform.root.gameObject);
            }
        }

    }

    private void OnTriggerExit(Collider other)
    {
        // Runs for any exiting collider, so OnObjectExit fires even for objects that were never
        // tracked.
        if (other.GetComponentInParent<CraftingItem>())
        {
            other.GetComponentInParent<CraftingItem>().OnHoldServerCallback -= RemoveObjectCallback;
        }
        RemoveAffectedObject(other.transform.root.gameObject);
        OnObjectExit?.Invoke(other.transform.root.gameObject);
    }

    public void RemoveObjectCallback(PlayerControl pc, NetworkIdentity holdIdentity)
    {
        // Unsubscribes itself so the callback fires once per entry.
        holdIdentity.GetComponent<CraftingItem>().OnHoldServerCallback -= RemoveObjectCallback;
        RemoveAffectedObject(holdIdentity.gameObject);
    }

    public void RemoveAffectedObject(GameObject g)
    {
        if(affectedObjects.Contains(g))
        {
            if (g.GetComponentInParent<PlayerControl>() || g.GetComponentInParent<NetworkMovable>())
            {
                affectedObjects.Remove(g.gameObject);
            }
        }
    }
    
}
