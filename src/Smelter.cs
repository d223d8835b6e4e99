/*
 * A refining station that combines two ores into one refined material. Ore arrives either as a
 * held item through Interact or, on the server only, as an object touching the inner collider. The
 * first ore is stored in OreOne; the second triggers a recipe lookup that falls back to Scrap when
 * no pair matches. Each Set and Initiate helper goes through a Command to a ClientRpc, so every
 * client shows the ore meshes and switches to Smelting; Commands need the client authority the
 * server gives the first room player. After one second the server spawns the result at spawnPoint,
 * and the smelter clears its ore, returns to Ready and hides both meshes.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class Smelter : RefiningStation
{
    /// <summary>
    /// This holds the last object Interact received as a held item.
    /// </summary>
    public GameObject Argument;

    /// <summary>
    /// None means the smelter is empty; any other value is the first ore waiting for a second one.
    /// </summary>
    public RawMaterialType OreOne;
    public RefinedMaterialType result;

    /// <summary>
    /// A recipe matches in either ingredient order, and when several entries match, the last one in
    /// the array wins.
    /// </summary>
    public SmeltingRecipe[] recipes;

    public SmelterState smelterState;

    public Transform spawnPoint;

    [System.Serializable]
    public class SmeltingRecipe
    {
        public RawMaterialType ingredientOne;
        public RawMaterialType ingredientTwo;
        public RefinedMaterialType result;
    }

    public Collider innerCollider;

    public GameObject OreOneMesh;
    public GameObject OreTwoMesh;
    public UnityEngine.Material OreOneMeshMaterial;
    public UnityEngine.Material OreTwoMeshMaterial;

    public bool initiateCrafting;
    public bool setOreOne;
    
    public override void Start()
    {
        base.Start();
        Invoke(nameof(InitializeSmelter), Time.deltaTime);

        OreOneMesh.SetActive(false);
        OreTwoMesh.SetActive(false);
    }

    private void InitializeSmelter()
    {
        //set client authority
        if (isServer)
        {
            GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
        }
    }

    public override void OnStartAuthority()
    {
        base.OnStartAuthority();
    }

    public void InnerColliderCollision(GameObject item)
    {
        // Touching objects are handled only on the server and only while Ready, so ore dropped in
        // during smelting is left untouched.
        if (!isServer) return;
        if (smelterState != SmelterState.Ready) return;
        
        Ore o = item.GetComponent<Ore>();
        if (o == null) return;

        UnityEngine.Material m = o.GetComponentInChildren<Renderer>().material;
        RawMaterialType r = o.materialType;
        Debug.Log(r);


        if(OreOne == RawMaterialType.None)
        {
            Debug.Log("Setting OreOne - Client");
            OreOne = r;
            OreOneMeshMaterial = m;
            SetOreOne(true, o);
            // The object is destroyed only after its type and material have been recorded.
            NetworkCommands.instance.NetworkDestroy(item);
        }
        else
        {
            Debug.Log("Setting OreTwo and Initiate Crafting - Client");
            result = RefinedMaterialType.Scrap;
            //find correct result
            foreach (SmeltingRecipe sr in recipes)
            {
                // With OreOne = A and a second ore B, an entry listed as (B, A) matches just as
                // (A, B) does.
                if((OreOne == sr.ingredientOne && r == sr.ingredientTwo) || (OreOne == sr.ingredientTwo && r == sr.ingredientOne))
                {
                    result = sr.result;
                }
            }

            OreTwoMeshMaterial = m;
            SetOreTwo(true, o);
            InitiateCrafting(result);
            NetworkCommands.instance.NetworkDestroy(item);
        }
    }
    public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
    {
        //only interactable when ready
        if (smelterState != SmelterState.Ready) return null;

        // A held object is required; an item without an Ore component is refused with no state
        // change.
        if (caller != null && parameters != null && parameters[0] != null)
        {


            Argument = parameters[0];
            Ore o = Argument.GetComponent<Ore>();
            if (o == null) return null;

            UnityEngine.Material m = o.GetComponentInChildren<Renderer>().material;
            RawMaterialType r = o.materialType;

            Debug.Log(r);

            if(OreOne == RawMaterialType.None)
            {
                Debug.Log("Setting OreOne - Client");
                OreOne = r;
                OreOneMeshMaterial = m;
                SetOreOne(true, o);
                // The statistic is sent once per ore put in, so a full two-ore batch counts twice.
                DestroyHoldObject(caller.GetComponent<NetworkIdentity>().connectionToClient);
                UpdateRefiningStat(caller.GetComponent<NetworkIdentity>().connectionToClient);
            }
            else
            {
                Debug.Log("Setting OreTwo and Initiate Crafting - Client");
                result = RefinedMaterialType.Scrap;
                //find correct result
                foreach (SmeltingRecipe sr in recipes)
                {
                    if((OreOne == sr.ingredientOne && r == sr.ingredientTwo) || (OreOne == sr.ingredientTwo && r == sr.ingredientOne))
                    {
                        result = sr.result;
                    }
                }

                OreTwoMeshMaterial = m;
                SetOreTwo(true, o);
                InitiateCrafting(result);
                DestroyHoldObject(caller.GetComponent<NetworkIdentity>().connectionToClient);
                UpdateRefiningStat(caller.GetComponent<NetworkIdentity>().connectionToClient);
            }

            return null;
        }

        return null;
    }
    
    public void SetOreOne(bool active, Ore ore)
    {
        CmdSetOreOne(active, ore);
    }

    [Command]
    private void CmdSetOreOne(bool active, Ore ore)
    {
        RpcSetOreOne(active, ore);
    }

    [ClientRpc]
    private void RpcSetOreOne(bool active, Ore ore)
    {
        Debug.Log("setting ore one");
        OreOneMesh.SetActive(active);
        if(ore != null)
        {
            // The ore's renderer material is copied so the mesh looks like the ore that was put
            // in.
            OreOneMesh.GetComponent<Renderer>().material = ore.GetComponentInChildren<Renderer>().material;
        }
    }





    public void SetOreTwo(bool active, Ore ore)
    {
        CmdSetOreTwo(active, ore);
    }

    [Command]
    private void CmdSetOreTwo(bool active, Ore ore)
    {
        RpcSetOreTwo(active, ore);
    }

    [ClientRpc]
    private void RpcSetOreTwo(bool active, Ore ore)
    {
        Debug.Log("setting ore one");
        OreTwoMesh.SetActive(active);
        if (ore != null)
        {
            OreTwoMesh.GetComponent<Renderer>().material = ore.GetComponentInChildren<Renderer>().material;
        }
    }





    public void InitiateCrafting(RefinedMaterialType r)
    {
        CmdInitiateCrafting(r);
    }

    [Command]
    private void CmdInitiateCrafting(RefinedMaterialType r)
    {
        RpcInitiateCrafting(r);
    }
    [ClientRpc]
    private void RpcInitiateCrafting(RefinedMaterialType r)
    {
        // This runs on each client, so Interact and InnerColliderCollision stop accepting ore
        // until the timer sets Ready again.
        smelterState = SmelterState.Smelting;
        StartCoroutine(SmeltingTimer());
    }

    public void GenerateResult()
    {
        // The coroutine runs on each client, but this check means only the server spawns the
        // ingot.
        if (!isServer) return;
        ItemGeneration generator = NetworkCommands.instance.GetComponent<ItemGeneration>();
        // CompleteRefining moves the new object to spawnPoint and unsubscribes itself on the first
        // event.
        generator.OnMaterialGenerated += CompleteRefining;
        generator.SpawnIngotMaterial(result.ToString());
    }

    public void CompleteRefining(GameObject material)
    {
        NetworkCommands.instance.GetComponent<ItemGeneration>().OnMaterialGenerated -= CompleteRefining;

        material.transform.position = spawnPoint.position;
    }


    private IEnumerator SmeltingTimer()
    {
        yield return new WaitForSeconds(1);

        // GenerateResult reads result before it is cleared below; swapping these steps would pass
        // "None" to the spawn call.
        GenerateResult();
        
        OreOne = RawMaterialType.None;
        result =  RefinedMaterialType.None;

        smelterState = SmelterState.Ready;

        // Passing a null ore only hides the meshes and leaves their materials as they were.
        SetOreOne(false, null);
        SetOreTwo(false, null);
    }
}
