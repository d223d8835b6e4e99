/*
 * Runs a networked crafting bench. A player drops a valid material on it, and the station snaps
 * that object into its material slot on every client. An empty-handed interaction later fires
 * whichever tab action is currently chosen. CraftItemComponent swaps the material for a component
 * spawned through ItemGeneration. EnchantItemComponent goes through a command and an RPC to tag
 * the placed component. Argument holds the object on the bench and decides every branch of
 * Interact and UnInteract, and ids above zero are routed to tabs, whose ids are assigned in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mirror;
using TMPro;

public class CraftingStation : Workstation
{
    /// <summary>
    /// Object currently on the bench, where null means empty. It is set by a successful drop and
    /// cleared by UnInteract, ClearArgument or OptionWheel.ClickEnd.
    /// </summary>
    public GameObject Argument;

    public Transform spawnPosition;
    public Transform materialPosition;

    private GameObject itemComponentPrefab;
    protected string incorrectInputText;

    /// <summary>
    /// Entries that OptionWheel turns into pie slices and buttons, one per element.
    /// </summary>
    public TriggeredAction[] Options;
    /// <summary>
    /// Action fired by an empty-handed Interact while something is on the bench. ChangeAction
    /// replaces it with the selected tab's action.
    /// </summary>
    public TriggeredAction ChosenAction;

    public CraftingStationTab[] Tabs;

    public override void Start()
    {
        base.Start();
        // Deferred by Time.deltaTime seconds instead of running inside Start, so
        // InitializeCraftingStation and any override run after Start has returned.
        Invoke("InitializeCraftingStation", Time.deltaTime);
        if(Tabs != null && Tabs.Length != 0)
        {
            for(int i = 0; i < Tabs.Length; i++)
            {
                // Id 0 means the station itself, so tab i answers to id i + 1. For example, the
                // third tab (index 2) gets interactId 3, and Interact routes id 3 to Tabs[2].
                Tabs[i].index = i;
                Tabs[i].interactId = i + 1;
            }
            ChangeAction(0);
        }
    }

    public virtual void InitializeCraftingStation()
    {
        incorrectInputText = "Incorrect Input!";
        // Only the server can assign authority. Handing it to the first room player's connection
        // lets that client send CmdEnchantItem, since Mirror commands require authority on the
        // object by default.
        if (isServer)
            GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
    }

    public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
    {
        if(id != 0)
        {
            // Non-zero ids belong to tabs and skip all of the placement logic below.
            return Tabs[id-1].Interact(caller, parameters, id);
        }
        base.Interact(caller, parameters, id);
        // Branches on what the caller holds (parameters[0]) and whether the bench is occupied.
        // Holding with an empty bench places the object, an empty hand with an occupied bench
        // crafts, holding with an occupied bench warns, and anything else warns that material is
        // needed.
        if (caller != null && parameters != null && parameters[0] != null && Argument == null)
        {
            //Check raycast to see if the location of spawning and direction won't intersect something (Top of station), If it does, then don't let player place
            RaycastHit hit;
            // Casts a sphere of radius 0.25 downward from half a unit above spawnPosition, for
            // half a unit, against all layers but ignoring triggers. A hit on any collider that is
            // not part of a crafting station means something sits on top.
            if(Physics.SphereCast(spawnPosition.position + Vector3.up / 2, 0.25f, Vector3.down, out hit, Vector3.up.magnitude / 2, ~0, QueryTriggerInteraction.Ignore))
            {
                if (!hit.collider.GetComponentInParent<CraftingStation>())
                {
                    NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Station is blocked by something!");
                    return null;
                }
            }

            // On success the object becomes Argument, and MoveMaterial waits for its drop callback
            // to snap it into place. On failure it shows incorrectInputText, which an override of
            // VerifyRefinedMaterial may have just set.
            if (VerifyRefinedMaterial(parameters[0]))
            {
                Argument = parameters[0];
                Argument.GetComponent<CraftingItem>().OnDroppedServerCallback += MoveMaterial;
                DropHoldObject(caller.GetComponent<NetworkIdentity>().connectionToClient, Argument.GetComponent<NetworkIdentity>());
            }
            else
                NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, incorrectInputText);
        }
        else if (caller != null && parameters == null && Argument != null)
        {
            // The event data carries this station as selectedObject, so the invoked action can
            // tell which station fired it.
            BaseEventData bed = new BaseEventData(EventSystem.current);
            bed.selectedObject = gameObject;
            ChosenAction.TriggeredFunctions.Invoke(bed);
        }
        else if (caller != null && parameters != null && parameters[0] != null && Argument != null)
        {
            NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Need empty hand to craft component");
        }
        else
            NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Material is required to craft a component!");
        return null;
    }

    public override GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0)
    {
        if(caller != null && parameters == null && Argument != null)
        {
            NetworkCommands.instance.SpawnNetworkVFX("Sparks", spawnPosition.position, 0);
            // Clients push the object off the bench, and Argument is then cleared. The object
            // itself is not destroyed.
            RpcUndoMaterial(Argument.GetComponent<NetworkIdentity>());
            Argument = null;
        }
        return null;
    }

    [ClientRpc]
    public void RpcUndoMaterial(NetworkIdentity identity)
    {
        Rigidbody r = identity.GetComponent<Rigidbody>();
        // An impulse of 1.5 upward plus one unit along the station's forward, with a spin mostly
        // around Y, throws the material off the bench.
        r.AddForce(Vector3.up * 1.5f + transform.forward, ForceMode.Impulse);
        r.AddTorque(new Vector3(0, 2, 0) + transform.right, ForceMode.Impulse);
        ChangeLayer(identity.gameObject, 7);
    }

    public virtual bool VerifyRefinedMaterial(GameObject material)
    {
        // Relies on UnityEngine.Object's implicit bool conversion, so this is true only when a
        // RefinedMaterial component exists.
        return material.GetComponent<RefinedMaterial>();
    }

    public void MoveMaterial(PlayerControl identity, NetworkIdentity holdidentity)
    {
        // Unsubscribing first makes this run once per placement, so a later drop of the same
        // object does not snap it back.
        holdidentity.GetComponent<CraftingItem>().OnDroppedServerCallback -= MoveMaterial;
        RpcUpdateMaterial(holdidentity);
    }

    [ClientRpc]
    public void RpcUpdateMaterial(NetworkIdentity identity)
    {
        // Runs on every client, so the object rests at materialPosition with the station's
        // rotation.
        identity.transform.rotation = transform.rotation;
        identity.transform.position = materialPosition.position;
        ChangeLayer(identity.gameObject, 1);
    }

    /// <summary>
    /// Sets the layer on g and, recursively, on all of its descendants, skipping null entries.
    /// </summary>
    public void ChangeLayer(GameObject g, int layer)
    {
        if (null == g)
        {
            return;
        }
        g.layer = layer;

        foreach (Transform child in g.transform)
        {
            if (null == child)
            {
                continue;
            }
            ChangeLayer(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Its signature matches the item hold and drop callbacks, so it can be subscribed to them
    /// directly.
    /// </summary>
    public void ClearArgument(PlayerControl identity, NetworkIdentity holdidentity)
    {
        Argument = null;
    }

    public void CraftItemComponent(ComponentType componentType)
    {
        //Verify the material
        if(Argument == null || Argument.GetComponent<RefinedMaterial>() == null)
        {
            // These warnings use the local WarningText rather than NetworkCommands, so they appear
            // only where this call runs.
            Debug.Log("Not valid refined material to make item");
            WarningText.instance.ShowText("Requires refined material to make item component");
            StopCrafting(null);
            return;
        }
        ItemGeneration iG = NetworkCommands.instance.GetComponent<ItemGeneration>();

        // The prefab is chosen by both the requested component type and the placed object's
        // material type. A null result means that pair has no component.
        itemComponentPrefab = iG.GetItemComponentPrefab(componentType, Argument.GetComponent<RefinedMaterial>().materialType);
        if(itemComponentPrefab != null)
        {
            GenerateResult();
        }
        else
        {
            WarningText.instance.ShowText("No existing item component with that material!");
            StopCrafting(null);
        }
    }

    public void EnchantItemComponent(EnchantmentType enchantmentType)
    {
        if(Argument == null || Argument.GetComponent<Item>() == null)
        {
            WarningText.instance.ShowText("Only item components can be enchanted");
            StopCrafting(null);
            return;
        }
        // Only single-component items pass, so GetComponentInChildren below finds that one
        // component. An existing enchantment blocks a second one.
        if(Argument.GetComponent<Item>().Components.Count > 1)
        {
            WarningText.instance.ShowText("Requires only one component to enchant");
            StopCrafting(null);
            return;
        }
        if(Argument.GetComponentInChildren<ItemComponent>().enchantmentType != EnchantmentType.None)
        {
            WarningText.instance.ShowText("Item Component already enchanted");
            StopCrafting(null);
            return;
        }

        // The change travels through a command to the server and then an RPC back to every client.
        CmdEnchantItem(Argument.GetComponent<NetworkIdentity>(), enchantmentType);
    }

    public void GenerateResult()
    {
        ItemGeneration iG = NetworkCommands.instance.GetComponent<ItemGeneration>();
        // The material is destroyed here, but Argument is left for the caller to clear, as
        // OptionWheel.ClickEnd does.
        NetworkCommands.instance.NetworkDestroy(Argument);
        NetworkCommands.instance.SpawnNetworkVFX("Sparks", spawnPosition.position, 0);

        // Subscribed before spawning so the crafted callback for this spawn reaches
        // CompleteCrafting, which unsubscribes itself.
        iG.OnItemComponentCrafted += CompleteCrafting;
        // Spawned at the station's origin by prefab name, then moved to spawnPosition in
        // CompleteCrafting.
        iG.SpawnItemComponent(itemComponentPrefab.name, this.transform.position);

    }

    void CompleteCrafting(GameObject g)
    {
        // Removing a handler that was never added does nothing in C#, which lets StopCrafting
        // reuse this method with null.
        NetworkCommands.instance.GetComponent<ItemGeneration>().OnItemComponentCrafted -= CompleteCrafting;
        if(g != null)
        {
            // A null g (the StopCrafting path) records and moves nothing. Otherwise one crafted
            // component is added to the player's statistics.
            SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.ComponentsCrafted, 1);
            g.transform.position = spawnPosition.position;
        }
    }

    /// <summary>
    /// Cancels a pending craft by running CompleteCrafting with null, which only drops the
    /// subscription. g is ignored.
    /// </summary>
    public void StopCrafting(GameObject g)
    {
        CompleteCrafting(null);
    }

    /// <summary>
    /// Runs on the server and relays to all clients, so each one applies the enchantment to its own
    /// copy of the item.
    /// </summary>
    [Command]
    void CmdEnchantItem(NetworkIdentity item, EnchantmentType enchantment)
    {
        RpcEnchantItem(item, enchantment);
    }

    [ClientRpc]
    void RpcEnchantItem(NetworkIdentity item, EnchantmentType enchantment)
    {
        item.GetComponentInChildren<ItemComponent>().SetEnchantment(enchantment);
        ChangeLayer(item.gameObject, 7);
    }

    public void ChangeAction(int index)
    {
        // Sets the action for the next empty-handed Interact and moves the CraftingTabs indicator
        // to the tab's local position.
        ChosenAction = Tabs[index].SetAction;
        GetComponentInChildren<CraftingTabs>().ChangeTab(Tabs[index].transform.localPosition);
    }

    [ClientRpc]
    public void RpcChangeAction(int index)
    {
        // Lets every client's ChosenAction and tab indicator follow the same selection.
        ChangeAction(index);
    }

    private void OnDrawGizmos()
    {
        // Uses the same radius as the blocking SphereCast in Interact and marks where that cast
        // ends.
        Gizmos.DrawWireSphere(spawnPosition.position, 0.25f);
    }
}
