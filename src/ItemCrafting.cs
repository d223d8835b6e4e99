/*
 * Lets a player join items together by their connection slots, pull edge pieces off items, preview
 * a held item snapped onto the item under the cursor, and score a built item against a target item
 * or an order's requirements. ShowItemPreview builds a translucent copy of the held item and
 * attaches it locally through ConnectComponent in preview mode, while Update tints that copy red
 * and marks it invalid while it overlaps something. A real connect or disconnect sends slot and
 * component IDs to the server by Command, and the server replays them on every client by
 * ClientRpc. The OnItemConnected and OnItemDisconnected actions carry one-shot follow-up handlers
 * from the client that started the action, run when the Rpc arrives. The preview fields are shared
 * by every part, so DestroyPreview must run before a new preview replaces the old one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

[RequireComponent(typeof(PlayerControl))]
public class ItemCrafting : NetworkBehaviour
{
    /// <summary>
    /// Root object of the current translucent copy, set by CopyItemForPreview and destroyed by
    /// DestroyPreview; null when no preview is shown.
    /// </summary>
    [HideInInspector]
    public GameObject previewItem;
    /// <summary>
    /// False while the preview overlaps something or its slot pairing is banned; ConnectComponent
    /// refuses real connections while it is false.
    /// </summary>
    [HideInInspector]
    public bool isValidPreview;
    /// <summary>
    /// Slot on the sensed item that the preview is attached to; DestroyPreview reopens it and
    /// clears its connection.
    /// </summary>
    [HideInInspector]
    public ConnectionSlot previewConnectionSlot;

    /// <summary>
    /// Raised by RpcConnectComponent with the incoming item's root first and the target item
    /// second; ConnectComponent adds DestroyOldItem here for one call.
    /// </summary>
    public Action<GameObject, GameObject> OnItemConnected;
    /// <summary>
    /// Raised by RpcDisconnectItemComponent with the new item first and the item it was taken from
    /// second.
    /// </summary>
    public Action<GameObject, GameObject> OnItemDisconnected;


    /// <summary>
    /// Turns the preview red on the frame it first becomes blocked, and drops it when it becomes
    /// clear again so ShowItemPreview rebuilds an untinted copy.
    /// </summary>
    private void Update()
    {
        if (previewItem != null)
        {
            if (previewItem.GetComponent<Item>().CurrentCollision != null || (previewConnectionSlot != null && previewConnectionSlot.IsBannedConnection(previewConnectionSlot.connection)))
            {
                // The tint runs only on the valid-to-invalid change; without this guard, green and
                // blue would be halved again every frame the overlap lasts.
                if (isValidPreview)
                {
                    previewConnectionSlot?.IsBannedConnection(previewConnectionSlot.connection);
                    MeshRenderer[] meshRenderers = previewItem.GetComponent<Item>().GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer mr in meshRenderers)
                    {
                        foreach (UnityEngine.Material mat in mr.materials)
                        {
                            if (mat.shader.name == "Shader Graphs/PreviewItemShader")
                            {
                                Color c = mat.GetColor("_Color");
                                // Red stays as it is while green and blue are halved, e.g. (0.8,
                                // 0.6, 0.4) becomes (0.8, 0.3, 0.2).
                                c.r *= 1f;
                                c.b *= .5f;
                                c.g *= .5f;
                                mat.SetColor("_Color", c);
                            }
                        }
                    }
                }
                isValidPreview = false;
            }
            else
            {
                // DestroyPreview also clears previewConnectionSlot, so the next ShowItemPreview
                // call sees no current slot and makes a fresh copy with its original colour.
                if (!isValidPreview) DestroyPreview();
                isValidPreview = true;
            }
        }
        else
        {
            isValidPreview = true;
        }
    }

    /// <summary>
    /// Returns each slot anywhere under the item that the target slot accepts, in
    /// GetComponentsInChildren order; the list is empty when none fit.
    /// </summary>
    public List<ConnectionSlot> GetValidConnectionSlots(ConnectionSlot target, GameObject item)
    {
        List<ConnectionSlot> validSlots = new List<ConnectionSlot>();

        ConnectionSlot[] connectionSlots = item.GetComponentsInChildren<ConnectionSlot>();


        foreach (ConnectionSlot connectionSlot in connectionSlots)
        {
            if (target.IsValidConnection(connectionSlot))
            {
                validSlots.Add(connectionSlot);
            }
        }

        return validSlots;
    }

    //Iterates through all the ConnectionSlots on the ItemComponent finding the one that is closest to the raycast position.
    public ConnectionSlot GetNearestConnectionSlot(ItemComponent itemc, Vector3 hitpoint)
    {
        // Slots 9999 units or more from the hit point are never picked; the result is null when no
        // slot within that range is open.
        float distance = 9999f;
        ConnectionSlot nearestSlot = null;

        //Check all open slots, pick the closest one to where the indicator is.
        foreach (var cs in itemc.ConnectionSlots)
        {
            var tempDistance = Vector3.Distance(cs.transform.position, hitpoint);
            if (tempDistance < distance && cs.Open)
            {
                distance = tempDistance;
                nearestSlot = cs;
            }
        }

        return nearestSlot;
    }

    /// <summary>
    /// Ties go to cslot2; ShowItemPreview passes the current preview slot there, so an equal
    /// distance keeps the preview where it is.
    /// </summary>
    public ConnectionSlot GetClosestConnectionSlot(ConnectionSlot cslot1, ConnectionSlot cslot2, Vector3 point)
    {
        if(Vector3.Distance(cslot1.transform.position, point) < Vector3.Distance(cslot2.transform.position, point))
        {
            return cslot1;
        }
        return cslot2;
    }

    /// <summary>
    /// Snaps the incoming slot's whole item onto the target slot and checks the result for
    /// overlaps. Preview mode connects locally and skips the authority and blocked-preview checks;
    /// generation mode also connects locally. A real connection is sent to every client through
    /// CmdConnectComponent. Returns false when both slots are on the same item, the preview is
    /// blocked, the slots don't fit, or a non-preview placement collides.
    /// </summary>
    public bool ConnectComponent(ConnectionSlot targetslot, ConnectionSlot incomingslot, bool preview = false, bool generation = false)
    {
        //Within the same component so do nothing
        if (targetslot.GetComponentInParent<Item>() == incomingslot.GetComponentInParent<Item>())
        {
            Debug.LogError("Cannot Connect two items that are the same");
            return false;
        }

        // A preview or generation call may itself be what makes isValidPreview false, so only
        // player connections are held to it.
        if (!isValidPreview && !preview && !generation)
        {
            WarningText.instance.ShowText("Connection blocked, no space", 1f);
            return false;
        }

        if (targetslot.IsValidConnection(incomingslot))
        {
            if(!preview && !generation)
            {
                NetworkCommands.instance.GainAuthorityForLocalPlayer(targetslot.GetComponentInParent<NetworkIdentity>());
            }

            // Saved before the move so that a connection blocked by a collision can put the
            // incoming item back.
            Vector3 oldPosition = incomingslot.transform.root.position;
            targetslot.OrientIncomingSlot(incomingslot);

            bool collision = false;
            //Collision detection to actually connect them -----

            Collider[] colliders1 = targetslot.transform.root.GetComponentsInChildren<Collider>();
            Collider[] colliders2 = incomingslot.transform.root.GetComponentsInChildren<Collider>();
            // Tests every collider of the target item against every collider of the incoming item
            // at their new poses.
            foreach (Collider c1 in colliders1)
            {
                foreach (Collider c2 in colliders2)
                {
                    bool previouslyEnabled = c2.enabled;
                    // Unity's ComputePenetration reports no overlap for a disabled collider, so
                    // each incoming collider is enabled for its test and then returned to its
                    // earlier state.
                    c2.enabled = true;
                    if (Physics.ComputePenetration(c1, c1.transform.position, c1.transform.rotation, c2, c2.transform.position, c2.transform.rotation, out _, out _))
                    {
                        // Overlaps with the target slot's own ItemComponent are expected where the
                        // two parts meet and don't count.
                        if(c1.GetComponentInParent<ItemComponent>() != targetslot.itemComponent)
                        {
                            collision = true;
                            c2.enabled = previouslyEnabled;
                            break;
                        }
                    }
                    c2.enabled = previouslyEnabled;
                }
            }
            if (!preview)
            {
                // Nudges the incoming item 0.001 units against the slot's connection direction.
                // This runs before the collision result is checked, so a blocked connection still
                // ends at oldPosition.
                incomingslot.transform.root.transform.position -= (targetslot.GetTrueConnectionRotationVector()) * 0.001f;
            }

            if (collision && !preview)
            {
                if (generation)
                {
                    Debug.Log("Item Generation incountered a collision");
                }
                incomingslot.transform.root.position = oldPosition;
                return false;
            }

            // In preview or generation mode the join happens only on this client, with no network
            // message.
            if (preview | generation)
            {
                targetslot.Connect(incomingslot, preview, generation);
            }
            else
            {
                // Slots are sent as a NetworkIdentity plus component and slot IDs, and each client
                // finds the same slots again in RpcConnectComponent.
                NetworkIdentity Item1 = targetslot.GetComponentInParent<NetworkIdentity>();
                int item1ID = targetslot.itemComponent.ComponentID;
                int cslot1ID = targetslot.SlotID;

                NetworkIdentity Item2 = incomingslot.GetComponentInParent<NetworkIdentity>();
                int item2ID = incomingslot.itemComponent.ComponentID;
                int cslot2ID = incomingslot.SlotID;

                // Subscribed before the Command, so when the Rpc reaches this client
                // DestroyOldItem runs once and then removes itself.
                OnItemConnected += DestroyOldItem;
                CmdConnectComponent(Item1, item1ID, cslot1ID, Item2, item2ID, cslot2ID);

                NetworkCommands.instance.SpawnNetworkVFX("Sparks", targetslot.transform.position);
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs on the initiating client after the connection is made. It calls SetPosition on the item
    /// that received the parts with its current position, then asks the server to destroy the item
    /// the parts came from.
    /// </summary>
    private void DestroyOldItem(GameObject targetGameObject, GameObject oldGameobject)
    {
        OnItemConnected -= DestroyOldItem;

        oldGameobject.GetComponent<Item>().SetPosition(oldGameobject.transform.position);
        CmdDestroyOldItem(targetGameObject.GetComponent<NetworkIdentity>());
    }

    /// <summary>
    /// Does nothing when the identity is missing, has no Item, or still has an ItemComponent under
    /// it, so an item is only destroyed once it is empty.
    /// </summary>
    [Command] void CmdDestroyOldItem(NetworkIdentity identity)
    {
        if (identity == null || identity.GetComponent<Item>() == null || identity.GetComponentInChildren<ItemComponent>() != null)
        {
            return;
        }
        NetworkServer.Destroy(identity.gameObject);
    }

    //Remove component
    public bool DisconnectComponent(ItemComponent targetComponent)
    {
        ConnectionSlot connectionSlot = targetComponent.IsEdgeComponent();

        if (connectionSlot == null)
        {
            Debug.Log("Can only remove ItemComponents on the edges of items");
            return false;
        }
        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.ComponentsDisconnected, 1f);
        DisconnectItemComponent(targetComponent, connectionSlot);

        return true;
    }


    /// <summary>
    /// Gains authority over the item first, subscribes CompleteDisconnection for the Rpc's
    /// callback, then asks the server to split the component off.
    /// </summary>
    public void DisconnectItemComponent(ItemComponent itemComponent, ConnectionSlot targetSlot)
    {
        NetworkIdentity componentIdentity = itemComponent.GetComponentInParent<NetworkIdentity>();
        int itemID = itemComponent.ComponentID;
        int cslotID = targetSlot.SlotID;

        NetworkCommands.instance.GainAuthorityForLocalPlayer(componentIdentity);

        OnItemDisconnected += CompleteDisconnection;
        CmdDisconnectItemComponent(itemComponent.GetComponentInParent<NetworkIdentity>(), itemID, cslotID);
        
        NetworkCommands.instance.SpawnNetworkVFX("Sparks", targetSlot.transform.position);
    }

    #region Disconnection RPCs
    /// <summary>
    /// Runs on the server. It spawns an empty "Item" 10 units above the component, because
    /// subtracting Vector3.down adds one unit up per unit, then tells every client to move the
    /// component into it.
    /// </summary>
    [Command] public void CmdDisconnectItemComponent(NetworkIdentity componentIdentity, int itemID, int cslotID)
    {
        ItemGeneration itemGeneration = GetComponent<ItemGeneration>();
        GameObject newNetworkObject = itemGeneration.NetworkSpawn("Item", componentIdentity.transform.position-Vector3.down*10f);
        RpcDisconnectItemComponent(newNetworkObject.GetComponent<NetworkIdentity>(), componentIdentity, itemID, cslotID);
    }

    /// <summary>
    /// Runs on each client. It moves the new item onto the component, detaches the slot, and
    /// reparents the component with a zero local pose so it sits at the same spot in the world.
    /// After initialising the new item, it pushes it with an impulse of up minus the slot's
    /// connection direction.
    /// </summary>
    [ClientRpc] public void RpcDisconnectItemComponent(NetworkIdentity targetIdentity, NetworkIdentity oldIdentity, int itemID, int cslotID)
    {
        GameObject targetGameObject = targetIdentity.gameObject;
        GameObject oldGameObject = oldIdentity.gameObject;

        ItemComponent itemComponent = oldGameObject.GetComponent<Item>().GetItemComponent(itemID);
        ConnectionSlot connectionSlot = itemComponent.GetComponent<ItemComponent>().GetConnectionSlot(cslotID);
        // Read before Disconnect, which the later Down check still needs.
        ConnectionSlot oppositeConnection = connectionSlot.connection;

        targetGameObject.transform.position = itemComponent.transform.position;
        targetGameObject.transform.rotation = itemComponent.transform.rotation;

        connectionSlot.Disconnect();
        itemComponent.transform.parent = targetGameObject.transform;
        itemComponent.transform.localPosition = Vector3.zero;
        itemComponent.transform.localEulerAngles = Vector3.zero;

        targetGameObject.GetComponent<Item>().IntializeItem();
        targetGameObject.GetComponent<Rigidbody>().AddForce((Vector3.up-connectionSlot.GetTrueConnectionRotationVector())*1, ForceMode.Impulse);

        // When the remaining item hung from the removed part by a Down slot, its children are
        // rotated into the root's frame. With one axis, e.g. root at 0 and component local at 90
        // around y, newParentAngle is -90. Children are re-parented under a zero root while the
        // root is at -90, which adds -90 to them. The root then becomes 0 - (-90) = 90, so the
        // children's world rotation is unchanged.
        if (oppositeConnection.connectionType == ConnectionSlot.ConnectionType.Down)
        {
            Vector3 oldAngle = oldGameObject.transform.localEulerAngles;
            Vector3 newParentAngle = -oppositeConnection.itemComponent.transform.localEulerAngles;
            oldGameObject.transform.localEulerAngles = newParentAngle;

            List<Transform> childList = new List<Transform>();

            // Children are removed one at a time from index 0 until none remain, and their world
            // poses are kept while they have no parent.
            while (oldGameObject.transform.childCount > 0)
            {
                childList.Add(oldGameObject.transform.GetChild(0));
                oldGameObject.transform.GetChild(0).parent = null;
            }

            oldGameObject.transform.localEulerAngles = Vector3.zero;

            foreach(Transform child in childList)
            {
                child.parent = oldGameObject.transform;
            }

            oldGameObject.transform.localEulerAngles = oldAngle - newParentAngle;
        }

        OnItemDisconnected?.Invoke(targetGameObject, oldGameObject);
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself and then gains authority over the newly spawned
    /// item.
    /// </summary>
    private void CompleteDisconnection(GameObject item, GameObject oldGameobject)
    {
        OnItemDisconnected -= CompleteDisconnection;

        NetworkCommands.instance.GainAuthorityForLocalPlayer(item.GetComponent<NetworkIdentity>());
    }
    #endregion

    /// <summary>
    /// Called with what the player is looking at and what they hold. The preview is rebuilt only
    /// when the chosen slot differs from the current one, and it is removed when nothing valid is
    /// sensed.
    /// </summary>
    public void ShowItemPreview(GameObject sensedGameObject, GameObject holdObject, RaycastHit hit)
    {
        if (sensedGameObject && sensedGameObject.GetComponentInParent<Item>() && holdObject != null && sensedGameObject.transform.root != holdObject.transform.root)
        {
            ItemComponent sensedItemc = sensedGameObject.GetComponentInParent<ItemComponent>();
            // A sensed object that is itself a preview is skipped, so the preview never attaches
            // to its own copy.
            if (sensedItemc != null && holdObject.GetComponent<Item>() != null && !sensedGameObject.GetComponentInParent<Item>().PreviewItem)
            {
                var sensedCS = GetNearestConnectionSlot(sensedItemc, hit.point);
                if (previewConnectionSlot != null && sensedCS != null)
                {
                    // Moves to the newly sensed slot only if it is strictly closer than the
                    // current one; otherwise the existing preview stays.
                    sensedCS = GetClosestConnectionSlot(sensedCS, previewConnectionSlot, hit.point);
                }

                if (sensedCS != null && (previewConnectionSlot == null || previewConnectionSlot != sensedCS))
                {
                    //Show/Update the Preview
                    if (previewItem != null)
                    {
                        DestroyPreview();
                    }

                    // Reset so that the new copy starts out valid; Update then marks it invalid on
                    // the first frame it collides.
                    isValidPreview = true;

                    GameObject newPreviewItem = CopyItemForPreview(holdObject);
                    //Obtain the valid connections.
                    List<ConnectionSlot> connectionSlots = GetValidConnectionSlots(sensedCS, newPreviewItem);

                    //Connect them
                    if (connectionSlots.Count > 0)
                    {
                        // Only the first fitting slot on the held item is used.
                        ConnectionSlot cs2 = connectionSlots[0];
                        ConnectComponent(sensedCS, cs2, true);
                        this.previewConnectionSlot = sensedCS;
                    }
                    else
                    {
                        DestroyPreview();
                        return;
                    }
                }
            }
        }
        else
        {
            if (previewItem != null)
            {
                DestroyPreview();
            }
        }
    }

    #region ConnectComponent RPCs
    [Command] public void CmdConnectComponent(NetworkIdentity Item1, int item1ID, int cslot1ID, NetworkIdentity Item2, int item2ID, int cslot2ID)
    {
        RpcConnectComponent(Item1, item1ID, cslot1ID, Item2, item2ID, cslot2ID);
    }

    /// <summary>
    /// Finds both slots from the IDs, joins them without preview or generation flags on every
    /// client, and raises OnItemConnected. Only the client that subscribed a handler acts on it.
    /// </summary>
    [ClientRpc] private void RpcConnectComponent(NetworkIdentity Item1, int item1ID, int cslot1ID, NetworkIdentity Item2, int item2ID, int cslot2ID)
    {
        ConnectionSlot cslotTarget = Item1.GetComponent<Item>().GetItemComponent(item1ID).GetConnectionSlot(cslot1ID);
        ConnectionSlot cslotIncoming = Item2.GetComponent<Item>().GetItemComponent(item2ID).GetConnectionSlot(cslot2ID);
        // The incoming item's root is taken before Connect and is passed to the handler as the
        // item the parts came from.
        GameObject item2 = cslotIncoming.transform.root.gameObject;
        cslotTarget.Connect(cslotIncoming, false, false);

        OnItemConnected?.Invoke(item2, Item1.gameObject);
    }
    #endregion

    /// <summary>
    /// Builds a new empty root, stores it in previewItem, and instantiates each direct child of the
    /// held item under it. Each child must have a "Model" child, because Find returns null
    /// otherwise and the call on it throws.
    /// </summary>
    public GameObject CopyItemForPreview(GameObject item)
    {
        GameObject previewItem = new GameObject();
        previewItem.transform.position = Vector3.zero;
        this.previewItem = previewItem;
        foreach (Transform child in item.transform)
        {
            GameObject currentCopy = Instantiate(child.gameObject, previewItem.transform);

            //Change the copy to make it a valid preview
            {
                Collider[] colliders = currentCopy.GetComponentsInChildren<Collider>();
                foreach (Collider collider in colliders)
                {
                    //do this for all colliders
                    collider.isTrigger = true;
                    collider.enabled = true;
                }

                MeshRenderer[] meshRenderers = currentCopy.transform.Find("Model").GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mr in meshRenderers)
                {
                    foreach (UnityEngine.Material mat in mr.materials)
                    {
                        // Only ItemShader materials are switched to the half-transparent preview
                        // shader; they keep their colour, have emission cleared, and are the ones
                        // Update later tints.
                        if (mat.shader.name == "Shader Graphs/ItemShader")
                        {
                            Color c = mat.GetColor("_Color");
                            mat.shader = Shader.Find("Shader Graphs/PreviewItemShader");
                            mat.SetFloat("_Alpha", .5f);
                            mat.SetColor("_Color", c);
                            mat.SetColor("_Emission", new Color(0, 0, 0, 0));
                        }
                    }
                }
            }
        }
        // The copy is kept out of network sync, and the next line expects a Rigidbody to be
        // present once Item is added; it is made kinematic so physics won't move the copy.
        previewItem.AddComponent<Item>().NetworkSynced = false;
        previewItem.GetComponent<Rigidbody>().isKinematic = true;
        previewItem.name = item.gameObject.name + " Preview Copy";
        previewItem.GetComponent<Item>().IntializeItem();

        previewItem.GetComponent<Item>().PreviewItem = true;

        //Add preview item highlight
        InteractableOutline.Interactable.ShowHighlight(previewItem);
        return previewItem;
    }

    /// <summary>
    /// Undoes the preview's local Connect by reopening the slot and clearing its link, then
    /// destroys the copy; it is safe to call when neither is set.
    /// </summary>
    public void DestroyPreview()
    {
        if (previewConnectionSlot)
        {
            previewConnectionSlot.Open = true;
            previewConnectionSlot.connection = null;
            previewConnectionSlot = null;
        }

        if (previewItem != null)
        {
            Destroy(previewItem);
        }
    }
    /// <summary>
    /// Scores how close the player's item is to the target item as the average of five parts, each
    /// 1 minus an unmatched fraction. For example, a target of components [A, A, B] against a
    /// player's [A, C] gives a size difference of 1, so the size score is 1 - 1/3 ≈ 0.67. Matching
    /// removes one A and leaves [A, B], so the component score is 1 - 2/3 ≈ 0.33. The size score
    /// drops below zero when the difference is larger than the target's count, e.g. 2 against 5
    /// gives -0.5.
    /// </summary>
    public float CompareItems(Item targetItem, Item playerItem)
    {
        List<string> targetComponents = new List<string>();
        List<string> targetMaterials = new List<string>();
        List<string> targetEnchantments = new List<string>();
        List<string> targetConnections = new List<string>();
        foreach (GameObject component in targetItem.Components)
        {
            ItemComponent itemComponent = component.GetComponent<ItemComponent>();
            targetComponents.Add(itemComponent.ComponentCode);
            targetMaterials.Add(itemComponent.MaterialCode);
            targetEnchantments.Add(itemComponent.EnchantmentCode);
            targetConnections.Add(itemComponent.ConnectionCode);
        }

        List<string> tempComponents = new List<string>();
        List<string> tempMaterials = new List<string>();
        List<string> tempEnchantments = new List<string>();
        List<string> tempConnections = new List<string>();
        foreach (GameObject component in playerItem.Components)
        {
            ItemComponent itemComponent = component.GetComponent<ItemComponent>();
            tempComponents.Add(itemComponent.ComponentCode);
            tempMaterials.Add(itemComponent.MaterialCode);
            tempEnchantments.Add(itemComponent.EnchantmentCode);
            tempConnections.Add(itemComponent.ConnectionCode);
        }

        int originalComponentCount = targetComponents.Count;
        int originalMaterialCount = targetMaterials.Count;
        int originalEnchantmentCount = targetEnchantments.Count;
        int originalConnectionCount = targetConnections.Count;
        int sizeDifferential = Mathf.Abs(targetComponents.Count - tempComponents.Count);

        // Each player code cancels at most one matching target code, because List.Remove takes
        // only the first occurrence, so repeated codes are matched by count.
        foreach (GameObject playerComponent in playerItem.Components)
        {
            ItemComponent pitemc = playerComponent.GetComponent<ItemComponent>();
            string playerComponentCode = pitemc.ComponentCode;
            if (targetComponents.Contains(playerComponentCode))
            {
                targetComponents.Remove(playerComponentCode);
                tempComponents.Remove(playerComponentCode);
            }

            string playerMaterialCode = pitemc.MaterialCode;
            if (targetMaterials.Contains(playerMaterialCode))
            {
                targetMaterials.Remove(playerMaterialCode);
                tempMaterials.Remove(playerMaterialCode);
            }

            string playerEnchantmentCode = pitemc.EnchantmentCode;
            if (targetEnchantments.Contains(playerEnchantmentCode))
            {
                targetEnchantments.Remove(playerEnchantmentCode);
                tempEnchantments.Remove(playerEnchantmentCode);
            }

            string playerConnectionCode = pitemc.ConnectionCode;
            if (targetConnections.Contains(playerConnectionCode))
            {
                targetConnections.Remove(playerConnectionCode);
                tempConnections.Remove(playerConnectionCode);
            }
        }

        List<string> tconn1 = new List<string>();
        List<string> tconn2 = new List<string>();

        // The leftover connection codes are split into '-' separated pieces, and each piece found
        // on the player's side removes one matching piece from the target's list.
        foreach (string targetConnection in targetConnections)
        {
            foreach (string con in targetConnection.Split('-'))
            {
                tconn1.Add(con);
            }
        }

        foreach (string ogConnection in tempConnections)
        {
            foreach (string con in ogConnection.Split('-'))
            {
                tconn2.Add(con);
            }
        }

        foreach (string byte1 in tconn2)
        {
            if (tconn1.Contains(byte1))
            {
                tconn1.Remove(byte1);
            }
        }

        float sizeScore = 1 - ((sizeDifferential != 0) ? (float)sizeDifferential / (float)originalComponentCount : 0);
        float componentScore = 1 - (targetComponents.Count != 0 ? (float)targetComponents.Count / (float)originalComponentCount : 0);
        float materialScore = 1 - (targetMaterials.Count != 0 ? (float)targetMaterials.Count / (float)originalMaterialCount : 0);
        float enchantmentScore = 1 - (targetEnchantments.Count != 0 ? (float)targetEnchantments.Count / (float)originalEnchantmentCount : 0);
        float connectionScore = 1 - (targetConnections.Count != 0 ? (float)targetConnections.Count / (float)originalConnectionCount : 0);

        float totalScore = (sizeScore + componentScore + materialScore + enchantmentScore + connectionScore) / 5;

        Debug.Log("Score: " + totalScore);

        return totalScore;
    }

    /// <summary>
    /// Works on the object returned by CopyGenericRequirements, so the amounts it decrements here
    /// are not taken from the order's own requirements.
    /// </summary>
    public float CompareRequirement(OrderData orderData, Item playerItem)
    {
        GenericRequirements requirements = orderData.genericOrder.requirements.CopyGenericRequirements(orderData.genericOrder.requirements);

        int originalSize = requirements.size;
        int originalRequirementCount = requirements.componentRequirements.Count;

        foreach (GameObject playerComponent in playerItem.Components)
        {
            ItemComponent pitemc = playerComponent.GetComponent<ItemComponent>();

            RefinedMaterialType materialType = pitemc.materialType;
            EnchantmentType enchantmentType = pitemc.enchantmentType;
            ComponentType componentType = pitemc.componentType;

            List<GenericRequirements.GenericRequirement> toRemove = new List<GenericRequirements.GenericRequirement>();

            // One player component counts toward every requirement it matches, not just the first
            // one.
            foreach (GenericRequirements.GenericRequirement gr in requirements.componentRequirements)
            {
                bool continueToNext = false;

                // A requirement matches only when every field it is specific about equals the
                // component's; fields that aren't specific accept anything.
                if(gr.MaterialSpecific && gr.materialtype != materialType)
                {
                    continueToNext = true;
                }

                if (gr.EnchantmentSpecific && gr.enchantmentType != enchantmentType)
                {
                    continueToNext = true;
                }

                if (gr.ComponentSpecific && gr.componentType != componentType)
                {
                    continueToNext = true;
                }

                if (!continueToNext)
                {
                    gr.amount -= 1;

                    if (gr.amount <= 0)
                    {
                        toRemove.Add(gr);
                    }
                }
            }

            // Removal waits until the loop is over, because removing from a List while enumerating
            // it with foreach throws.
            if(toRemove.Count > 0)
            {
                foreach(var removeable in toRemove)
                {
                    requirements.componentRequirements.Remove(removeable);
                }
            }
        }

        // The size requirement counts as one more unmet entry whenever the item has fewer
        // components than required. For example, 3 requirements with size 4, a 4-component item
        // and 2 requirements met give 1 / 4, so the result is 0.75.
        float size = requirements.componentRequirements.Count + ((playerItem.Components.Count >= originalSize) ? 0 : 1);
        float originalSizeRequirements = originalRequirementCount + 1;

        return 1 - (size / originalSizeRequirements);
    }
}
