/*
 * Passes each trigger entry to the smelter as the entering collider's root object.
 */
using UnityEngine;

public class InnerSmelter : MonoBehaviour
{
    public Smelter smelter;

    void OnTriggerEnter(Collider other)
    {
        smelter.InnerColliderCollision(other.transform.root.gameObject);
    }
}
