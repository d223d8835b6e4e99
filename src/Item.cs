/*
 * Builds and runs a crafted item made of ItemComponent children. IntializeItem must run before
 * anything reads Components, ItemCode, BottomComponent or midpoint: it numbers the parts, builds
 * the code string and measures bounds from connection and extent points. Collision and trigger
 * handlers track impact sound, whether the item has hit something, and which other item it
 * touches. Interact either joins an offered item to this one through the caller's ItemCrafting, or
 * hands this item to a player. ItemData carries item codes together with their network identities.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class Item : CraftingItem
{
    public List<GameObject> Components;
    [HideInInspector]
    public GameObject CurrentCollision;
    [HideInInspector]
    public string ItemCode;
    [HideInInspector]
    public Bounds bounds;
    [HideInInspector]
    public Vector3 midpoint;
    [HideInInspector]
    public bool GenerationItem = false;
    [HideInInspector]
    public ItemComponent BottomComponent;
    [HideInInspector]
    public bool PreviewItem = false;
    [HideInInspector]
    public bool Collided = false;

    void Awake()
    {
        
    }

    /// <summary>
    /// Parts are numbered from 1 in GetComponentsInChildren order, inactive children included, so
    /// IDs follow hierarchy order and GetItemComponent depends on them.
    /// </summary>
    public void IntializeItem()
    {
        ItemCode = "";

        int componentID = 1;
        Components = new List<GameObject>();

        bounds = new Bounds(transform.position, Vector3.zero);

        Component[] itemComponents = GetComponentsInChildren(typeof(ItemComponent), true);

        Vector4 maxes = Vector4.zero;
        midpoint = Vector3.zero;
        foreach (Component component in itemComponents)
        {
            ItemComponent itemComponent = component.GetComponent<ItemComponent>();
            itemComponent.ComponentID = componentID++;
            Components.Add(component.gameObject);
            // Each part adds "ID-CompleteCode+". Two parts with codes A and B give "1-A+2-B+", and
            // cutting the last character at the end leaves "1-A+2-B".
            ItemCode += itemComponent.ComponentID.ToString() + "-" + itemComponent.CompleteCode + "+";
            foreach (ConnectionSlot connection in itemComponent.GetComponentsInChildren<ConnectionSlot>())
            {
                bounds.Encapsulate(connection.transform.position);
                // maxes holds minX, maxX, minY and maxY of points relative to the item's position.
                // Because it starts at zero, the range always includes the item's own origin.
                maxes = FindMaxExtents(maxes, connection.transform.position - transform.position);
            }
            foreach (ExtentPoint extentPoint in itemComponent.GetComponentsInChildren<ExtentPoint>())
            {
                bounds.Encapsulate(extentPoint.transform.position);
                maxes = FindMaxExtents(maxes, extentPoint.transform.position - transform.position);
            }
            // If several parts have an open down slot, the last one found becomes BottomComponent.
            // If none does, the field keeps its earlier value.
            if (itemComponent.DownConnection.Open)
            {
                BottomComponent = itemComponent;
            }

        }

        if (!GenerationItem)
        {
            InteractableOutline.Interactable.InitializeHighlight(gameObject);
        }

        // This is the centre of the measured x and y range, with z fixed at 0. Points spanning x
        // from -1 to 3 give midpoint.x of 1.
        midpoint = new Vector3((maxes.x + maxes.y) / 2, (maxes.z + maxes.w) / 2, 0);

        if (ItemCode.Length > 0)
        {
            ItemCode = ItemCode.Remove(ItemCode.Length - 1);
        }
    }

    public Vector4 FindMaxExtents(Vector4 maxes, Vector3 point)
    {
        Vector4 newMaxes = new Vector4(maxes.x, maxes.y, maxes.z, maxes.w);
        if (point.x < maxes.x)
        {
            newMaxes.x = point.x;
        }
        if (point.x > maxes.y)
        {
            newMaxes.y = point.x;
        }
        if (point.y < maxes.z)
        {
            newMaxes.z = point.y;
        }
        if (point.y > maxes.w)
        {
            newMaxes.w = point.y;
        }
        return newMaxes;
    }

    void OnCollisionEnter(Collision col)
    {
        Collided = true;

        // Speed is mapped onto a 0 to 100 scale for the sound parameter. With minVelocity 2,
        // maxVelocity 12 and speed 7 the value is 50, and speeds above maxVelocity give more than
        // 100. The sound comes from the first part, so Components must not be empty.
        if (col.relativeVelocity.magnitude > SoundProfileManager.instance.minVelocity)
        {
            float newValue = 100 * (col.relativeVelocity.magnitude - SoundProfileManager.instance.minVelocity) / (SoundProfileManager.instance.maxVelocity - SoundProfileManager.instance.minVelocity);
            AkSoundEngine.SetRTPCValue("ImpactVelocity", newValue);
            SoundProfileManager.instance.PlaySoundEvent(Components[0].GetComponent<ItemComponent>(), "impact");
        }
    }

    void Update()
    {
        // Collided clears only when the rigidbody is exactly at rest. ItemComponent reads it to
        // stop stretching its colliders.
        if (GetComponent<Rigidbody>().velocity.magnitude == 0)
        {
            Collided = false;
        }
    }

    /// <summary>
    /// Rebuilds Components by a depth-first walk over connections, starting at the bottom part.
    /// </summary>
    private void ReorganizeComponents()
    {
        Components = new List<GameObject>();
        OrganizeComponents(Components, GetBottomComponent(), 1);
    }

    private void OrganizeComponents(List<GameObject> components, ItemComponent itemComponent, int index)
    {
        itemComponent.ComponentID = index++;
        ItemCode += itemComponent.ComponentID.ToString() + "-" + itemComponent.CompleteCode + "+";
        components.Add(itemComponent.gameObject);
        foreach (ConnectionSlot connection in itemComponent.ConnectionSlots)
        {
            Debug.Log(connection);
            if (connection.connectionType != ConnectionSlot.ConnectionType.Down)
            {
                Debug.Log("Continue");
                OrganizeComponents(components, connection.connection.itemComponent, index);
            }
        }
    }

    /// <summary>
    /// parameters[0] is the item being offered, so the array needs at least one entry. With an
    /// item, this object is returned whether or not a join happens. Without one, a player caller
    /// picks this item up and any other caller gets null.
    /// </summary>
    public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
    {
        if (parameters[0] != null)
        {
            ItemCrafting itemCrafting = caller.GetComponent<ItemCrafting>();
            if (itemCrafting != null && itemCrafting.previewConnectionSlot != null)
            {
                ConnectionSlot connection = itemCrafting.previewConnectionSlot;
                // The preview slot is read before the preview is destroyed, and only the first
                // valid slot on the other item is used.
                itemCrafting.DestroyPreview();
                GameObject otherItem = parameters[0];
                List<ConnectionSlot> openSlots = itemCrafting.GetValidConnectionSlots(connection, otherItem);
                if (openSlots.Count > 0)
                {
                    caller.GetComponent<PlayerControl>().ThrowHoldObject(0);
                    ConnectionSlot openSlot = openSlots[0];
                    if(otherItem.TryGetComponent<Item>(out Item item))
                    {
                        SoundProfileManager.instance.PlaySoundEvent(item.Components[0].GetComponent<ItemComponent>(), "craft");
                    }
                    if(itemCrafting.ConnectComponent(connection, openSlot, false, false))
                    {
                        // After a successful join, the collider is enabled again once this client
                        // gains authority, and the connected-parts statistic goes up by one.
                        OnAuthorityStart += EnableCollider;
                        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.ComponentsConnected, 1);
                    }
                }
            }

            return gameObject;
        }
        else if (caller.GetComponent<PlayerControl>())
        {
            SoundProfileManager.instance.PlaySoundEvent(Components[0].GetComponent<ItemComponent>(), "grab");
            return Hold(caller);
        }
        return null;
    }

    public List<ConnectionSlot> GetOpenSlots()
    {
        List<ConnectionSlot> openSlots = new List<ConnectionSlot>();
        foreach (GameObject component in Components)
        {
            openSlots.AddRange(component.GetComponent<ItemComponent>().GetOpenSlots());
        }
        return openSlots;
    }

    /// <summary>
    /// Does a linear search by the IDs assigned in IntializeItem and returns null when no part has
    /// that ID.
    /// </summary>
    public ItemComponent GetItemComponent(int ID)
    {
        foreach (GameObject component in Components)
        {
            if (component.GetComponent<ItemComponent>().ComponentID == ID)
            {
                return component.GetComponent<ItemComponent>();
            }
        }
        return null;
    }

    public ItemComponent GetBottomComponent()
    {
        return BottomComponent;
    }

    void OnCollisionStay(Collision collision)
    {
    }

    /// <summary>
    /// Contact is ignored when the touched part already connects to this item's bottom part, or
    /// when it is the other item's own bottom part. Otherwise the touched object's root is stored
    /// as CurrentCollision.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.GetComponentInParent<Item>())
        {
            ItemComponent thisOtherComponent = other.GetComponentInParent<ItemComponent>();
            ItemComponent otherBottomComponent = other.GetComponentInParent<Item>().BottomComponent;

            if (thisOtherComponent.ConnectsTo(BottomComponent)||otherBottomComponent == thisOtherComponent)
            {
                return;
            }

            CurrentCollision = other.transform.root.gameObject;
        }
    }

    /// <summary>
    /// CurrentCollision is cleared only when leaving that same root, so exiting any other object
    /// keeps the stored contact.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (CurrentCollision == other.transform.root.gameObject)
        {
            CurrentCollision = null;
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        // Moves the stored bounds to the current position plus midpoint before drawing. The size
        // still comes from IntializeItem.
        bounds.center = transform.position + midpoint;
        Gizmos.DrawWireCube(bounds.center, bounds.size);
    }
}

[System.Serializable]
public class ItemData : NetworkMessage
{
    public string[] itemCodes;
    public NetworkIdentity[] itemIdentities;

    public ItemData()
    {

    }

    /// <summary>
    /// codes is copied into a new array, but identities keeps the caller's array, so later changes
    /// to that array appear in this message.
    /// </summary>
    public ItemData(string[] codes, NetworkIdentity[] identities)
    {
        itemCodes = new string[codes.Length];
        codes.CopyTo(itemCodes, 0);
        itemIdentities = identities;
    }
}
