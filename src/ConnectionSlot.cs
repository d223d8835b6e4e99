/*
 * Snap points that join item components into one item. Connect links two open slots in both
 * directions and moves and turns the incoming root so the two slots coincide. Unless it is a plain
 * preview, it then moves the incoming component tree under this root, re-initializes the Item,
 * moves the Item's pivot onto its bottom component and refreshes both components' connection
 * codes. Disconnect clears both sides, detaches this slot's component and re-initializes and
 * rebases the Item it left. The Open flag marks which slots are free.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectionSlot : MonoBehaviour
{
    public ConnectionType connectionType;
    public ComponentType[] invalidConnections;
    public int SlotID;
    public ConnectionSlot connection;
    /// <summary>
    /// Names of the banned component types, filled from invalidConnections in Awake.
    /// </summary>
    HashSet<string> ComponentTypes;
    [HideInInspector]
    public ItemComponent itemComponent;

    /// <summary>
    /// Only these four values are handled by the direction switches; any other value falls into
    /// their default branch and is treated like Up.
    /// </summary>
    public enum ConnectionType : int
    {
        Up = 1,
        Down = 2, 
        Left = 7,
        Right = 8
    }

    public bool Open = true;

    void Awake()
    {
        ComponentTypes = new HashSet<string>();
        foreach(ComponentType compType in invalidConnections)
        {
            ComponentTypes.Add(System.Enum.GetName(typeof(ComponentType), compType));
        }
        itemComponent = GetComponentInParent<ItemComponent>();
        // A slot wired to a connection in the inspector starts out closed.
        Open = connection == null;
    }


    /// <summary>
    /// Both slots must be open. An incoming Down slot fits any slot that is not Down, and an
    /// incoming Up slot fits only a Down slot. Incoming Left or Right slots never fit, so Down
    /// meets Down is rejected.
    /// </summary>
    public bool IsValidConnection(ConnectionSlot cslot)
    {
        if(!Open || !cslot.Open) return false;
       
        if (cslot.connectionType == ConnectionType.Down && connectionType != ConnectionType.Down)
            return true;
        if (cslot.connectionType == ConnectionType.Up && connectionType == ConnectionType.Down)
            return true;
        
        return false;
    }
    /// <summary>
    /// Needs cslot.itemComponent, which Awake sets from the slot's parents.
    /// </summary>
    public bool IsBannedConnection(ConnectionSlot cslot)
    {
        foreach(ComponentType comp in invalidConnections)
        {
            if(comp == cslot.itemComponent.componentType)
            {
                return true;
            }
        }
        return false;
    }

    public void Connect(ConnectionSlot cslot, bool preview = false, bool generation = false)
    {
        connection = cslot;
        Open = false;

        cslot.connection = this;
        cslot.Open = false;

        OrientIncomingSlot(cslot);

        // OrientIncomingSlot leaves the incoming root 0.001 out along this slot's direction. A
        // real connection takes that back so the slots coincide, while a preview keeps the small
        // gap.
        if (!preview)
        {
            cslot.transform.root.transform.position -= GetTrueConnectionRotationVector() * 0.001f;
        }

        // The non-short-circuit OR means this also runs for a preview when generation is true.
        if (!preview | generation)
        {

            GameObject obj = cslot.transform.root.gameObject;
            // An incoming Item has its connected component tree moved over, starting from the
            // incoming component and not walking back through cslot. Any other root object is
            // parented directly.
            if (obj.GetComponent<Item>())
            {
                Reparent(transform.root, cslot.itemComponent, cslot);
            }
            else
            {
                obj.transform.parent = transform.root;
            }
            // Looked up after reparenting, so it is the Item this slot belongs to, now holding the
            // added components.
            Item item = GetComponentInParent<Item>();
            item.IntializeItem();

            RebaseItem(item);
            cslot.itemComponent.InitializeConnectionCode();
            itemComponent.InitializeConnectionCode();
        }
    }

    /// <summary>
    /// Moves the Item's pivot onto its bottom component while leaving the parts where they are. The
    /// children are detached, the Item is moved and rotated, and then they are reattached. Setting
    /// Transform.parent keeps world positions. With no bottom component nothing changes.
    /// </summary>
    public void RebaseItem(Item item)
    {
        ItemComponent bottom = item.GetBottomComponent();
        if (bottom != null)
        {
            List<Transform> children = new List<Transform>();

            while (item.transform.childCount > 0)
            {
                children.Add(item.transform.GetChild(0));
                item.transform.GetChild(0).parent = null;
            }
            item.transform.position = bottom.transform.position;
            item.transform.rotation = bottom.transform.rotation;

            foreach (var child in children)
            {
                child.parent = item.transform;
            }
        }
    }

    /// <summary>
    /// The incoming root copies this root's rotation. For a non-Up incoming slot it then turns
    /// about z by this component's local z plus this slot's offset. For example, with this slot
    /// Right (-90) and local z 0, the root turns by -90. Finally it is shifted so the incoming slot
    /// lands on this one.
    /// </summary>
    public void OrientIncomingSlot(ConnectionSlot incomingSlot)
    {
        incomingSlot.transform.root.rotation = transform.root.rotation;
        if(incomingSlot.connectionType != ConnectionType.Up)
        {
            float zRotation = itemComponent.transform.localEulerAngles.z + GetTrueConnectionZRotation();
            incomingSlot.transform.root.transform.eulerAngles =
                   new Vector3(incomingSlot.transform.root.rotation.eulerAngles.x, incomingSlot.transform.root.rotation.eulerAngles.y,
                   incomingSlot.transform.root.rotation.eulerAngles.z + zRotation);
        }
        


        Vector3 dir = incomingSlot.transform.position - transform.position;
        incomingSlot.transform.root.transform.position -= dir;
        incomingSlot.transform.root.transform.position += GetTrueConnectionRotationVector()*0.001f;
      
    }

    
    /// <summary>
    /// Depth-first walk over connected components. Each step excludes the slot leading back to the
    /// caller, so the walk never returns along the edge it came from.
    /// </summary>
    public void Reparent(Transform parent, ItemComponent component, ConnectionSlot Exclusion)
    {
        component.transform.parent = parent;
        foreach (ConnectionSlot cslot in component.ConnectionSlots)
        {
            if(!cslot.Open && cslot.connection != null && cslot != Exclusion)
            {
                Reparent(parent, cslot.connection.itemComponent, cslot.connection);
            }
        }
    }

    /// <summary>
    /// Does nothing when the slot is not connected. The Item is captured before this component is
    /// unparented, because afterwards it is no longer among this slot's parents.
    /// </summary>
    public void Disconnect()
    {
        if (connection == null) return;

        Item item = GetComponentInParent<Item>();
        ItemComponent itemComponent = connection.itemComponent;

        connection.Open = true;
        connection.connection = null;
        Open = true;
        connection = null;

        

        itemComponent.InitializeConnectionCode();
        this.itemComponent.InitializeConnectionCode();

        this.itemComponent.transform.parent = null;
        item.IntializeItem();
        RebaseItem(item);
    }

    /// <summary>
    /// World z minus the side's offset. For example, a Down slot at world z 200 gives 20.
    /// </summary>
    public float GetConnectionZRotation()
    {
        switch (connectionType)
        {
            case ConnectionType.Up:
                return transform.eulerAngles.z - 0;
            case ConnectionType.Down:
                return transform.eulerAngles.z - 180;
            case ConnectionType.Right:
                return transform.eulerAngles.z - 90;
            case ConnectionType.Left:
                return transform.eulerAngles.z - 270;
            default:
                return transform.eulerAngles.z - 0;
        }
    }
    /// <summary>
    /// Fixed z offset per side, with no world rotation added.
    /// </summary>
    public float GetTrueConnectionZRotation()
    {
        switch (connectionType)
        {
            case ConnectionType.Up:
                return 0;
            case ConnectionType.Down:
                return -180;
            case ConnectionType.Right:
                return - 90;
            case ConnectionType.Left:
                return -270;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Outward direction of the slot in world space, used for the 0.001 nudges.
    /// </summary>
    public Vector3 GetTrueConnectionRotationVector()
    {
        switch (connectionType)
        {
            case ConnectionType.Up:
                return transform.up;
            case ConnectionType.Down:
                return -transform.up;
            case ConnectionType.Right:
                return transform.right;
            case ConnectionType.Left:
                return -transform.right;
            default:
                return transform.up;
        }
    }


}
