/*
 * Builds crafted items, raw and refined materials, and order items for a networked game. Most
 * spawns follow one pattern: a client-side entry method calls a server Command, the server
 * network-spawns an empty carrier prefab, and a ClientRpc instantiates the visible child prefabs
 * under it on every client. Prefabs are indexed by name in Awake, so every lookup here depends on
 * that having run first. Whole items travel as two parallel string arrays: component codes of the
 * form component-material-enchantment, and connection codes naming a parent index and slot type,
 * which RpcGenerateItem rebuilds. Procedural items are grown on a server-side scratch item before
 * being encoded, and finished orders are queued in customOrderCache and raised from Update.
 */
using System;
using System.Collections.Generic;
using Mirror;
using System.Linq;
using UnityEngine;

public class ItemGeneration : NetworkBehaviour
{
    /// <summary>
    /// All prefabs under Items/Item Components, keyed by asset name; the other three component maps
    /// are subsets chosen by slot layout in Awake.
    /// </summary>
    protected Dictionary<string, GameObject> ItemComponents;
    protected Dictionary<string, GameObject> ExtensionComponents;
    protected Dictionary<string, GameObject> ExpansionComponents;
    protected Dictionary<string, GameObject> EndComponents;
    protected Dictionary<string, GameObject> RefinedMaterials;

    /// <summary>
    /// OnItemComponentCrafted, OnMaterialGenerated and OnRawMaterialGenerated are raised inside
    /// ClientRpcs, so they fire on each client; OnItemGenerated is raised from Update with the
    /// queued orders.
    /// </summary>
    public Action<GameObject> OnItemComponentCrafted;
    public Action<List<OrderData>> OnItemGenerated;
    public Action<GameObject> OnMaterialGenerated;
    public Action<GameObject> OnRawMaterialGenerated;


    #region Start + Update
    /// <summary>
    /// Orders finished by RpcGenerateItem wait here until the next Update, which hands the whole
    /// list to OnItemGenerated and then clears it.
    /// </summary>
    public List<OrderData> customOrderCache;

    public override void OnStartAuthority()
    {
        base.OnStartAuthority();
       

    }

    private void Awake()
    {
        ItemComponents = new Dictionary<string, GameObject>();
        ExtensionComponents = new Dictionary<string, GameObject>();
        ExpansionComponents = new Dictionary<string, GameObject>();
        EndComponents = new Dictionary<string, GameObject>();

        var components = Resources.LoadAll<GameObject>("Items/Item Components");

        foreach (GameObject go in components)
        {
            // Dictionary.Add throws if two loaded prefabs share a name, so asset names in each
            // folder must be unique.
            ItemComponents.Add(go.name, go);

            var component = go.GetComponent<ItemComponent>();

            // A piece with an Up slot and two or three slots is an extension only, and with four
            // or more it is also an expansion. A piece with a single slot that is a Down
            // connection is an end piece. Pieces that meet neither test stay only in
            // ItemComponents.
            if(component.GetConnectionSlot(ConnectionSlot.ConnectionType.Up) && component.ConnectionSlots.Length >= 2)
            {
                ExtensionComponents.Add(go.name, go);
                if(component.ConnectionSlots.Length >= 4)
                {
                    ExpansionComponents.Add(go.name, go);
                }
            } else if (component.DownConnection && component.ConnectionSlots.Length == 1)
            {
                EndComponents.Add(go.name, go);
            }
        }


        RefinedMaterials = new Dictionary<string, GameObject>();
        
        var materials = Resources.LoadAll<GameObject>("Items/Refined Materials");

        foreach (GameObject go in materials)
        {
            RefinedMaterials.Add(go.name, go);
        }

        customOrderCache = new List<OrderData>();

    }

    private void Update()
    {
        // Subscribers receive the same list instance that is cleared right after the callback
        // returns, so they must copy any entries they want to keep.
        if(customOrderCache.Count > 0)
        {
            OnItemGenerated?.Invoke(customOrderCache);
            customOrderCache.Clear();
        }
    }

    #endregion


    #region Misc Spawn

    /// <summary>
    /// Only the prefab's name is sent; the server resolves it again.
    /// </summary>
    public void SpawnPrefab(GameObject prefab, Vector3 position) => CmdSpawnPrefab(prefab.name, position );

    [Command]
    void CmdSpawnPrefab(string name, Vector3 position)
    {
        // The name must be in the manager's spawnablePrefabs, and that prefab must carry a
        // CraftingItem. NetworkSpawn then looks the name up again in spawnPrefabs, so it has to be
        // registered there as well.
        if (GameNetworkManager.instance.spawnablePrefabs.TryGetValue(name, out GameObject prefab) && prefab.GetComponent<CraftingItem>() != null)
            NetworkSpawn(name, position);
    }

    #endregion



    #region Item Component Spawn

    /// <summary>
    /// Linear scan that returns the first prefab, in dictionary enumeration order, whose type and
    /// material both match. It returns null when none does, which ValidItemCodes relies on to
    /// reject codes.
    /// </summary>
    public GameObject GetItemComponentPrefab(ComponentType componentType, RefinedMaterialType materialType)
    {
        foreach(var keyVal in ItemComponents)
        {
            ItemComponent component = keyVal.Value.GetComponent<ItemComponent>();
            if(component.componentType == componentType && component.materialType == materialType)
            {
                return keyVal.Value;
            }
        }
        return null;
    }

    public void SpawnItemComponent(string name, Vector3 position) => CmdSpawnItemComponent(name, position);

    [Command]
    void CmdSpawnItemComponent(string name, Vector3 position)
    {
        // Null or unknown names are dropped on the server before anything is spawned.
        if (name == null || !ItemComponents.ContainsKey(name)) return;

        // Only the empty Item carrier is network-spawned; each client instantiates the component
        // prefab under it locally in the RPC.
        var go = NetworkSpawn("Item", position);
        RpcSpawnItemComponent(go.GetComponent<NetworkIdentity>(), name);
    }

    [ClientRpc]
    void RpcSpawnItemComponent(NetworkIdentity identity, string name)
    {
        var item = identity.gameObject; 
        
        Instantiate(ItemComponents[name], item.transform);

        // IntializeItem runs after the child is instantiated, and the next line reads
        // Components[0], so it expects initialization to have picked that child up.
        item.GetComponent<Item>().IntializeItem();

        SoundProfileManager.instance.PlaySoundEvent(item.GetComponent<Item>().Components[0].GetComponent<ItemComponent>(), "craft");

        OnItemComponentCrafted?.Invoke(item);
    }

    public void SpawnRandomItemComponent(bool generation = false) => CmdSpawnRandomItemComponent(generation);

    [Command]
    void CmdSpawnRandomItemComponent(bool generation)
    {
        // The spawn point is one unit in front of and two units above this object; most spawn
        // commands here use the same offset.
        var go = NetworkSpawn("Item", transform.position + transform.forward * 1 + transform.up * 2);
        // The server picks both the index and a seed, so every client builds the same piece.
        // Random.Range with ints excludes the upper bound, giving an index from 0 to Count-1.
        RpcSpawnRandomItemComponent(go.GetComponent<NetworkIdentity>(), UnityEngine.Random.Range(0, ItemComponents.Values.Count), UnityEngine.Random.Range(0, int.MaxValue), generation);
    }

    [ClientRpc]
    void RpcSpawnRandomItemComponent(NetworkIdentity identity, int index, int seed, bool generation)
    {
        // Reseeding Unity's global generator makes any random calls during IntializeItem match
        // across clients. It also changes the sequence for whatever uses Random afterwards on that
        // client.
        UnityEngine.Random.InitState(seed);
        var item = identity.gameObject;
        // The index is resolved against each client's own ItemComponents, so every peer must have
        // loaded the same prefabs in the same enumeration order.
        Instantiate(ItemComponents.Values.ElementAt(index), item.transform);

        item.GetComponent<Item>().GenerationItem = generation;

        item.GetComponent<Item>().IntializeItem();
    }
    
    #endregion

    #region Spawn Raw Material
    public void SpawnOre(string materialName) => CmdSpawnOre(materialName);
    [Command]
    void CmdSpawnOre(string materialName)
    {
        // The check loads the asset, so a name with no matching prefab under Items/Raw Materials
        // is refused before spawning.
        if (!IsRawMaterial(materialName)) return;

        // Ore and Raw Hide share the same RPC steps and differ only in the carrier prefab
        // network-spawned here.
        var go = NetworkSpawn("Ore", transform.position + transform.forward * 1 + transform.up * 2);
        RpcSpawnOre(go.GetComponent<NetworkIdentity>(), materialName);
    }
    [ClientRpc]
    void RpcSpawnOre(NetworkIdentity identity, string materialName)
    {
        // The carrier's RawMaterial gets its material name first; the matching visual prefab is
        // then instantiated as its child and initialized.
        var rawMaterial = identity.GetComponent<RawMaterial>();
        rawMaterial.SetMaterialType(materialName);

        Instantiate(Resources.Load<GameObject>( "Items/Raw Materials/" + materialName), rawMaterial.transform);

        rawMaterial.InitializeRawMaterial();

        OnRawMaterialGenerated?.Invoke(identity.gameObject);
    }

    public void SpawnRawHide(string materialName) => CmdSpawnRawHide(materialName);
    [Command]
    void CmdSpawnRawHide(string materialName)
    {
        if (!IsRawMaterial(materialName)) return;

        var go = NetworkSpawn("Raw Hide", transform.position + transform.forward * 1 + transform.up * 2);
        RpcSpawnRawHide(go.GetComponent<NetworkIdentity>(), materialName);
    }

    [ClientRpc]
    void RpcSpawnRawHide(NetworkIdentity identity, string materialName)
    {
        var rawMaterial = identity.GetComponent<RawMaterial>();
        rawMaterial.SetMaterialType(materialName);

        Instantiate(Resources.Load<GameObject>("Items/Raw Materials/" + materialName), rawMaterial.transform);

        rawMaterial.InitializeRawMaterial();

        OnRawMaterialGenerated?.Invoke(identity.gameObject);
    }

    /// <summary>
    /// Null or empty names are rejected before the Resources path is built.
    /// </summary>
    bool IsRawMaterial(string materialName) => !string.IsNullOrEmpty(materialName) && Resources.Load<GameObject>("Items/Raw Materials/" + materialName) != null;



    public void SpawnIngotMaterial(string materialName) => CmdSpawnIngotMaterial(materialName);

    [Command]
    void CmdSpawnIngotMaterial(string materialName)
    {
        // Refined names are checked against the dictionary filled in Awake rather than by loading
        // from Resources.
        if (materialName == null || !RefinedMaterials.ContainsKey(materialName)) return;

        var go = NetworkSpawn("Ingot", transform.position + transform.forward * 1 + transform.up * 2);
        RpcSpawnIngotMaterial(go.GetComponent<NetworkIdentity>(), materialName);
    }

    [ClientRpc]
    void RpcSpawnIngotMaterial(NetworkIdentity identity, string materialName) => SpawnRefinedMaterial(identity, materialName);


    public void SpawnLeatherMaterial(string materialName) => CmdSpawnLeatherMaterial(materialName);

    [Command]
    void CmdSpawnLeatherMaterial(string materialName)
    {
        if (materialName == null || !RefinedMaterials.ContainsKey(materialName)) return;

        var go = NetworkSpawn("Leather", transform.position + transform.forward * 1 + transform.up * 2);
        RpcSpawnLeatherMaterial(go.GetComponent<NetworkIdentity>(), materialName);
    }

    [ClientRpc]
    void RpcSpawnLeatherMaterial(NetworkIdentity identity, string materialName) => SpawnRefinedMaterial(identity, materialName);

    /// <summary>
    /// Shared by the ingot and leather RPCs. The carrier's RefinedMaterial is typed, the refined
    /// prefab is parented under it, and the carrier is then initialized and announced through
    /// OnMaterialGenerated.
    /// </summary>
    void SpawnRefinedMaterial(NetworkIdentity identity, string materialName)
    {
        var rawMaterial = identity.GetComponent<RefinedMaterial>();
        rawMaterial.SetMaterialType(materialName);

        Instantiate(Resources.Load<GameObject>("Items/Refined Materials/" + materialName), rawMaterial.transform);

        rawMaterial.InitializeRefinedMaterial();

        OnMaterialGenerated?.Invoke(identity.gameObject);
    }

    #endregion

    #region Overhaul Generation
    /// <summary>
    /// Runs on the calling client. The allowed flags are turned into name arrays that can be sent
    /// through the Command, and are later compared with enum ToString names and parsed back.
    /// </summary>
    public void GenerateCustomItem(CustomOrder order, int orderNumber, string customerName)
    {
        var validComponents = order.ConvertToValidStrings<ComponentType>(order.allowedComponents);
        var validMaterials = order.ConvertToValidStrings<RefinedMaterialType>(order.allowedMaterials);
        var validEnchantments = order.ConvertToValidStrings<EnchantmentType>(order.allowedEnchantments);


        // The +1 on the upper bound lets targetSize.y itself be drawn; for example, a target of 3
        // to 5 gives sizes 3, 4 or 5.
        int size = (int)UnityEngine.Random.Range(order.targetSize.x, order.targetSize.y + 1);
        
        var orderData = order.CopyCustomOrder();
        orderData.orderNumber = orderNumber;
        orderData.customerName = customerName;

        // Non-procedural orders ignore the drawn size and re-encode the reference prefab through
        // GenerateItem instead.
        if (!order.ProcedurallyGenerated)
        {
            GenerateItem(order.referencePrefab, orderData, true);
            return;
        }
        CmdGenerateItem(size, validComponents, validMaterials, validEnchantments, orderData);
    }


    [Command]
    void CmdGenerateItem(int size, string[] validComponents, string[] validMaterials, string[] validEnchantments, Order order)
    {
        // Server-side growth happens on a scratch item made with a plain local Instantiate, always
        // rooted on the Handle prefab. The recorded codes are then sent to clients, and the
        // scratch copy is destroyed.
        List<string> componentCodes = new List<string>();
        List<string> connectionCodes = new List<string>();

        // Maps each component that can still take a connection to its index in componentCodes;
        // connection codes refer to parents by that index.
        Dictionary<ItemComponent, int> OpenComponents = new Dictionary<ItemComponent, int>();

        var item = Spawn("Item", Vector3.up).GetComponent<Item>();

        var handle = Instantiate(ItemComponents["Handle"], item.transform);
        item.IntializeItem();

        componentCodes.Add(handle.GetComponent<ItemComponent>().CompleteCode);
        // -1 marks the root as having no parent.
        connectionCodes.Add("-1");
        OpenComponents.Add(handle.GetComponent<ItemComponent>(), 0);

        // The handle counts toward the size budget.
        size -= 1;

        var ExtensionFilteredList = FilterList(ExtensionComponents, validComponents, validMaterials);
        var EndFilteredList = FilterList(EndComponents, validComponents, validMaterials);

        // index is the position the next added component will take in componentCodes, so it
        // advances only when a piece is actually added.
        int index = 1;

        while (size > 0 && OpenComponents.Count > 0)
        {
            // Extensions are chosen while half the remaining budget plus one (integer division)
            // exceeds the number of open components, or when no end piece is allowed; otherwise
            // end pieces cap open slots. For example, 5 left with 1 open gives 3 > 1, so an
            // extension is added; 2 left with 2 open gives 2, which is not greater, so an end
            // piece is added.
            if(size / 2 + 1 > OpenComponents.Count || EndFilteredList.Count == 0)
            {
                if (GenerationAddToItem(item, OpenComponents, ExtensionFilteredList, validEnchantments, componentCodes, connectionCodes, index, 0))
                {
                    
                    index++;
                }
                else   
                {
                    // A failed placement stops growth, so the item can end up smaller than the
                    // drawn size.
                    break;
                }
                
            } 
            else
            {
                if (GenerationAddToItem(item, OpenComponents, EndFilteredList, validEnchantments, componentCodes, connectionCodes, index, 1))
                {
                    index++;
                }
                else
                {
                    break;
                }
            }
            size--;


        }

        // Both lists grow together in GenerationAddToItem, so they have the same length and one
        // loop fills both arrays.
        string[] ccodes = new string[componentCodes.Count];
        string[] cncodes = new string[connectionCodes.Count];

        for (int i = 0; i < connectionCodes.Count; i++)
        {
            ccodes[i] = componentCodes[i];
            cncodes[i] = connectionCodes[i];
        }

        // Unity defers the actual destruction until after the current update loop. The scratch
        // item was never network-spawned, so clients only ever see the rebuilt item.
        Destroy(item.gameObject);
        var go = NetworkSpawn("Item", transform.position + transform.forward * 1 + transform.up * 10);

        // This sets the flag on the server's copy; each client sets its own copy from the
        // generation argument in the RPC.
        go.GetComponent<Item>().GenerationItem = true;
        
        RpcGenerateItem(go.GetComponent<NetworkIdentity>(), ccodes, cncodes, true, order);
    }

    public Dictionary<string, GameObject> FilterList(Dictionary<string, GameObject> components, string[] validComponents, string[] validMaterials)
    {
        // Returns a new dictionary holding only the prefabs whose component type name and material
        // name both appear in the given arrays. The source map is left unchanged, and the result
        // can be empty.
        Dictionary<string, GameObject> filteredComponents = new Dictionary<string, GameObject>();

        List<string> toRemove = new List<string>();

        foreach (var comp in components)
        {
            var componentScript = comp.Value.GetComponent<ItemComponent>();
            if (validComponents.Contains(componentScript.componentType.ToString()) && validMaterials.Contains(componentScript.materialType.ToString()))
            {
                filteredComponents.Add(comp.Key, comp.Value);
            }
        }
        return filteredComponents;
    }

    bool GenerationAddToItem(Item item, Dictionary<ItemComponent, int> OpenComponents, Dictionary<string, GameObject> validList, string[] validEnchantments, List<string> componentCodes, List<string> connectionCodes, int index, int type)
    {

        // Tries to attach one random prefab from validList to a random open slot of item. Type 0
        // means an extension, which becomes a new open parent, and type 1 means an end piece. On
        // success it appends one component code and one connection code and returns true; on
        // failure it destroys the instantiated prefab and returns false.
        var itemCrafting = GetComponent<ItemCrafting>();

        var component = Instantiate(validList.Values.ElementAt(UnityEngine.Random.Range(0, validList.Values.Count)));

        var itemComponent = component.GetComponent<ItemComponent>();

        var connectionSlots = item.GetOpenSlots();
        
        // An extension needs at least one open slot and an end piece at least two, so this method
        // never tries an end piece when only one open slot is left.
        if(connectionSlots.Count <= (type == 0 ? 0 : 1))
        {
            Destroy(component);
            return false;
        }
         
        bool foundSpace = false;
        while (!foundSpace && connectionSlots.Count > 0)
        {
            
            ConnectionSlot targetSlot = connectionSlots[UnityEngine.Random.Range(0, connectionSlots.Count)];
            // Each tried slot is removed from the candidates, so the loop makes at most one
            // attempt per open slot.
            connectionSlots.Remove(targetSlot); 

            ConnectionSlot newConnection = null;

            if(targetSlot.connectionType == ConnectionSlot.ConnectionType.Down)
            {
                // End pieces skip Down slots; only extensions can hang from a Down slot, and they
                // do so by their Up slot. Any other target slot takes the new piece's
                // DownConnection.
                if (type != 0) continue;
                newConnection = itemComponent.GetConnectionSlot(ConnectionSlot.ConnectionType.Up);
            } else
            {
                newConnection = itemComponent.DownConnection;
            }

            if (itemCrafting.ConnectComponent(targetSlot,
                               newConnection,
                               false,
                               true))
            {
                // The enchantment is picked only after a successful connection. InitializeCodes
                // runs after it is set, so the code read next is built with the final enchantment.
                EnchantmentType enchantmentType = (EnchantmentType)Enum.Parse(typeof(EnchantmentType), validEnchantments[UnityEngine.Random.Range(0, validEnchantments.Length)]);
                itemComponent.enchantmentType = enchantmentType;
                
                itemComponent.InitializeCodes();
                
                componentCodes.Add(newConnection.itemComponent.CompleteCode);
                
                // The connection code format is parentIndex-slotType; for example, 0-Up marks a
                // piece on the handle's Up slot. RpcGenerateItem parses it back.
                connectionCodes.Add(OpenComponents[targetSlot.itemComponent].ToString() + "-" + targetSlot.connectionType.ToString());
                
                // Only extensions become parents. The parent lookup above never meets an end
                // piece, because an end piece's single slot is the one it just used.
                if (type == 0)
                {
                    OpenComponents.Add(newConnection.itemComponent, index);
                }

                // The parent is dropped from OpenComponents once it has no open slots, which lets
                // the while loop in CmdGenerateItem stop when no open parents remain.
                CheckComponent(targetSlot.itemComponent, OpenComponents);

                foundSpace = true;
                
            } else if (connectionSlots.Count == 0) // if none of the connection slots on item fit with component, then destroy it
            {
                Destroy(component);
                return false;
            }
        }
        // Reached when every remaining candidate was a Down slot skipped by an end piece.
        if (!foundSpace) Destroy(component);
        return foundSpace;


    }
    void CheckComponent(ItemComponent component, Dictionary<ItemComponent, int> openComponents)
    {
        if (component.GetOpenSlots().Count <= 0) 
        {
            openComponents.Remove(component);
        }
    }

    public OrderData GenerateGenericOrder(OrderData baseOrderData)
    {
        // For procedural generic orders, this builds a fresh copy with a random size and up to
        // factorCount requirements, each fixing material, enchantment and component type.
        // Non-procedural orders are returned as the same instance.
        if (baseOrderData.genericOrder.ProcedurallyGenerated)
        {
            GenericOrder order = baseOrderData.genericOrder.CopyGenericOrder();
            order.requirements.size = (int)UnityEngine.Random.Range(order.targetSize.x, order.targetSize.y + 1);

            // The requirement count is drawn from TargetRequirements and clamped between 1 and the
            // size, so a size-3 order never gets more than 3.
            int factorCount = (int)Mathf.Clamp(UnityEngine.Random.Range(order.TargetRequirements.x, order.TargetRequirements.y + 1), 1, order.requirements.size);

            order.requirements.componentRequirements = new List<GenericRequirements.GenericRequirement>();
            var req = order.requirements.componentRequirements;

            HashSet<string> usedRequirements = new HashSet<string>();

            int sizeRem = order.requirements.size;

            for (int i = 0; i < factorCount; i++)
            {
                RefinedMaterialType refinedMaterialType = order.GetRandomEnum<RefinedMaterialType>(order.allowedMaterials);

                EnchantmentType enchantmentType = order.GetRandomEnum<EnchantmentType>(order.allowedEnchantments);

                // Component types are limited to those that have a loaded prefab in the chosen
                // material.
                ComponentType componentType = order.GetRandomEnum<ComponentType>(FilterForMaterial(order.allowedComponents, refinedMaterialType));

                string comp = refinedMaterialType.ToString() + enchantmentType.ToString() + componentType.ToString();

                // Repeated combinations are skipped without retry, so an order can end with fewer
                // requirements than factorCount.
                if (!usedRequirements.Contains(comp))
                {
                    usedRequirements.Add(comp);

                    GenericRequirements.GenericRequirement tempFactor = new GenericRequirements.GenericRequirement();
                    // Auto amounts are the size divided by the count, plus -1, 0 or 1 (the int
                    // Range excludes 2), clamped between 1 and what is left. For example, size 6
                    // with 3 requirements gives 1 to 3 each; after amounts of 3 and 1 only 2
                    // remain, so the third amount is clamped to at most 2.
                    int newFactorSize = Mathf.Clamp((order.requirements.size / factorCount) + UnityEngine.Random.Range(-1, 2), 1, sizeRem);
                    
                    if (!order.AutoRequirementSize)
                    {
                        newFactorSize = Mathf.Clamp((int)UnityEngine.Random.Range(order.TargetRequirementSize.x, order.TargetRequirementSize.y + 1), 1, sizeRem);
                    }
                    tempFactor.amount = newFactorSize;
                    tempFactor.MaterialSpecific = true;
                    tempFactor.materialtype = refinedMaterialType;

                    tempFactor.EnchantmentSpecific = true;
                    tempFactor.enchantmentType = enchantmentType;

                    tempFactor.ComponentSpecific = true;
                    tempFactor.componentType = componentType;

                    sizeRem -= newFactorSize;

                    req.Add(tempFactor);
                    // Stops once the size budget is used up, even if fewer than factorCount
                    // requirements were made.
                    if (sizeRem <= 0) break;
                }
            }

            // No item object exists yet, so null is passed for it.
            OrderData data = new OrderData(order, null, order.requirements.size, baseOrderData.customerName);

            return data;
        }
        return baseOrderData;
    }
    
    public ValidComponents FilterForMaterial(ValidComponents baseComponents, RefinedMaterialType materialType)
    {
        // Collects, as ValidComponents flags, the component types of every loaded prefab made of
        // materialType, then intersects them with baseComponents. For example, allowed types A and
        // B, with prefabs of that material only for A and C, give A; no overlap gives Nothing.
        ValidComponents returnedValues = ValidComponents.Nothing;

        foreach (GameObject go in ItemComponents.Values)
        {
            if(go.GetComponent<ItemComponent>().materialType == materialType)
            {

                // Relies on each ComponentType name also being a ValidComponents member name;
                // Enum.Parse throws otherwise.
                returnedValues |= (ValidComponents)Enum.Parse(typeof(ValidComponents), go.GetComponent<ItemComponent>().componentType.ToString());
                
            }
        }

        return returnedValues & baseComponents;
    }
    #endregion

    #region Generation

    #region Prefab Generation
    public void GenerateItem(GameObject prefab, Order order, bool generation)
    {
        // Runs on the client and encodes a prefab item into the same code arrays that procedural
        // generation uses, then sends them to the server. Components[0] is the root with parent
        // -1; every later component is linked to an earlier one it connects to and registered
        // under its own index.
        var item = prefab.GetComponent<Item>();

        string[] ccodes = new string[item.Components.Count];
        string[] cncodes = new string[item.Components.Count];

        Dictionary<ItemComponent, int> OpenComponents = new Dictionary<ItemComponent, int>();

        ccodes[0] = item.Components[0].GetComponent<ItemComponent>().CompleteCode;

        cncodes[0] = "-1";

        OpenComponents.Add(item.Components[0].GetComponent<ItemComponent>(), 0);


        for (int i = 1; i < item.Components.Count; i++)
        {
            var comp = item.Components[i].GetComponent<ItemComponent>();

            // The keys are copied to a list because OpenComponents gains entries inside the loop,
            // and a dictionary cannot be modified while it is being enumerated.
            List<ItemComponent> components = new List<ItemComponent>();
            components.AddRange(OpenComponents.Keys);

            foreach (var key in components)
            {
                var conn = comp.ConnectsTo(key);
                if (conn)
                {
                    // A component that connects to none of the earlier ones leaves its entry null,
                    // which ValidItemCodes rejects. The prefab's component order must therefore
                    // list each parent before its children.
                    ccodes[i] = item.Components[i].GetComponent<ItemComponent>().CompleteCode;
                    cncodes[i] = OpenComponents[key].ToString() + "-" + conn.connection.connectionType.ToString();
                    OpenComponents.Add(item.Components[i].GetComponent<ItemComponent>(), i);
                }
            }


        }
        CmdGeneratePrefabItem(ccodes, cncodes, generation, order);
    }

    [Command]
    void CmdGeneratePrefabItem(string[] ComponentCodes, string[] ConnectionCodes, bool generation, Order order)
    {
        // The codes come from a client, so they are checked before anything is spawned; a null
        // order or invalid codes drop the request silently.
        if (order == null || !ValidItemCodes(ComponentCodes, ConnectionCodes)) return;

        var go = NetworkSpawn("Item", transform.position + transform.forward * 1 + transform.up * 2);

        RpcGenerateItem(go.GetComponent<NetworkIdentity>(), ComponentCodes, ConnectionCodes, generation, order);
    }

    bool ValidItemCodes(string[] componentCodes, string[] connectionCodes)
    {
        // More connection codes than components is refused; fewer is allowed.
        if (componentCodes == null || connectionCodes == null || componentCodes.Length == 0 || connectionCodes.Length > componentCodes.Length) return false;

        // Each component code needs at least three dash-separated parts naming a component type, a
        // material and an enchantment, and a prefab must exist for that type and material.
        foreach (var code in componentCodes)
        {
            if (code == null) return false;
            string[] parts = code.Split('-');
            if (parts.Length < 3
                || !Enum.TryParse(parts[0], out ComponentType componentType)
                || !Enum.TryParse(parts[1], out RefinedMaterialType materialType)
                || !Enum.TryParse<EnchantmentType>(parts[2], out _)
                || GetItemComponentPrefab(componentType, materialType) == null) return false;
        }

        // Index 0 is skipped because it is the root. A parent index must be below the entry's own
        // position: at index 2, 0-Up or 1-Down pass and 2-Up fails. A negative index such as -1
        // needs no slot type.
        for (int i = 1; i < connectionCodes.Length; i++)
        {
            if (connectionCodes[i] == null) return false;
            string[] parts = connectionCodes[i].Split('-');
            if (!Int32.TryParse(parts[0], out int connNum) || connNum >= i) return false;
            if (connNum >= 0 && (parts.Length < 2 || !Enum.TryParse<ConnectionSlot.ConnectionType>(parts[1], out _))) return false;
        }
        return true;
    }




    [ClientRpc]
    public void RpcGenerateItem(NetworkIdentity identity, string[] ComponentCodes, string[] ConnectionCodes, bool generation, Order order)
    {
        // Runs on every client. It instantiates all components from their codes, parents the root
        // at the carrier's origin, and then links each later piece to its recorded parent.
        var tempItem = identity.transform;

        var newItem = identity.GetComponent<Item>();

        newItem.GenerationItem = generation;

        GameObject[] gos = new GameObject[ComponentCodes.Length];

        for (int i = 0; i < ComponentCodes.Length; i++)
        {
            gos[i] = GenerateItemComponent(ComponentCodes[i]);
        }

        gos[0].transform.parent = tempItem;
        gos[0].transform.localPosition = Vector3.zero;

        for (int i = 1; i < ConnectionCodes.Length; i++)
        {
            string[] strs = ConnectionCodes[i].Split('-');

            int connNum = Int32.Parse(strs[0]);
            // A negative parent index means no attachment, so that piece is left unconnected.
            if (connNum >= 0)
            {

                ConnectionSlot.ConnectionType connectionType = (ConnectionSlot.ConnectionType)Enum.Parse(typeof(ConnectionSlot.ConnectionType), strs[1]);
                
                var itemCrafting = GetComponent<ItemCrafting>();

                var conn = gos[connNum].GetComponent<ItemComponent>().GetConnectionSlot(connectionType);

                // Mirrors GenerationAddToItem: a Down parent slot takes the child's Up slot, and
                // any other slot takes the child's DownConnection.
                ConnectionSlot newConn = conn.connectionType == ConnectionSlot.ConnectionType.Down ? gos[i].GetComponent<ItemComponent>().GetConnectionSlot(ConnectionSlot.ConnectionType.Up) : gos[i].GetComponent<ItemComponent>().DownConnection;

                itemCrafting.ConnectComponent(conn, newConn, false, true);

            }
        }

        // Initialized only after all connections are made.
        newItem.IntializeItem();


        if (generation)
        {
            // Generated display items are made kinematic and turned to face world forward.
            newItem.GetComponent<Rigidbody>().isKinematic = true;
            newItem.transform.LookAt(newItem.transform.position + Vector3.forward);
        }
        var orderData = new OrderData(order, newItem.gameObject, newItem.Components.Count, order.customerName);

        // Queued rather than raised here; Update delivers it on the next frame.
        customOrderCache.Add(orderData);
    }


    GameObject GenerateItemComponent(string componentCode)
    {
        // Parses a code of the form component-material-enchantment. Enum.Parse throws on a bad
        // part, and Instantiate throws when no prefab matches, so codes must be valid; the server
        // checks prefab-based codes with ValidItemCodes.
        string[] conCodes = componentCode.Split('-');
        ComponentType componentType = (ComponentType)Enum.Parse(typeof(ComponentType), conCodes[0]);
        RefinedMaterialType materialType = (RefinedMaterialType)Enum.Parse(typeof(RefinedMaterialType), conCodes[1]);
        EnchantmentType enchantmentType = (EnchantmentType)Enum.Parse(typeof(EnchantmentType), conCodes[2]);

        var go = Instantiate(GetItemComponentPrefab(componentType, materialType));
        go.GetComponent<ItemComponent>().SetEnchantment(enchantmentType);
        return go;
    }

    #endregion
    #endregion
    #region Misc
    [Server]
    public GameObject NetworkSpawn(string name, Vector3 position)
    {
        GameObject item = Spawn(name, position);

        NetworkServer.Spawn(item);

        return item;
    }

    /// <summary>
    /// Instantiates locally only, using the first name match in the manager's spawnPrefabs list at
    /// identity rotation, and returns null when no name matches. CmdGenerateItem calls it directly
    /// for its scratch item so that nothing is replicated.
    /// </summary>
    public GameObject Spawn(string name, Vector3 position)
    {
        foreach (var item in GameNetworkManager.instance.spawnPrefabs)
        {
            if (item.name == name)
            {
                return Instantiate(item, position, Quaternion.identity);
            }
        }
        return null;
    }
    #endregion
}
