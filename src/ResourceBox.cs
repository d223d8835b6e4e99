/*
 * A workstation that hands a player a raw material of one configured kind. Start hides the label
 * canvas and defers setup by one frame-length; setup turns the ore or hide enum into a
 * RawMaterialType by name, writes it on the label, and on the server gives client authority to the
 * first room player. Once the game has started, Interact sends a targeted call to the caller's
 * client. That client asks its ItemGeneration to spawn the material, and HandleMaterial puts the
 * result in the player's hand. The label shows while a player stands in the trigger and turns to
 * face them in Update.
 */
using Mirror;
using TMPro;
using UnityEngine;


public class ResourceBox : Workstation
{
    public Transform canvasTransform;

    public bool oreResource = true;
    [ConditionalVariable("oreResource")]
    public OreType oreType;
    [ConditionalVariable("oreResource", false)]
    public HideType hideType;
    private RawMaterialType materialType;

    private Transform lookAtTarget;



    public override void Start()
    {
        base.Start();
        canvasTransform.gameObject.SetActive(false);
        Invoke(nameof(InitializeResourceBox), Time.deltaTime);
    }
    private void InitializeResourceBox()
    {
        // Enum.Parse works by name, so each OreType and HideType name used must also exist in
        // RawMaterialType; a missing name throws and the rest of setup does not run.
        materialType = oreResource ? (RawMaterialType)System.Enum.Parse(typeof(RawMaterialType), oreType.ToString()) : (RawMaterialType)System.Enum.Parse(typeof(RawMaterialType), hideType.ToString());
        canvasTransform.GetComponentInChildren<TextMeshProUGUI>(true).text = materialType.ToString();

        if (isServer)
        {
            // This needs at least one room player to exist by the time the deferred setup runs.
            GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
        }
    }

    public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
    {
        if (!GameManager.instance.GameStarted)
        {
            NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Must open shop first", 1);

        }
        else
        {
            // An empty hand means parameters is null or its first slot is null.
            if (caller != null && (parameters == null || parameters[0] == null))
            {
                GenerateResult(caller.GetComponent<NetworkIdentity>().connectionToClient);

            }
            else if (parameters[0] != null)
            {
                NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Must have empty hand to pick up material", 1);

            }
        }
        return null;
    }

    public override void Update()
    {
        base.Update();

        if (lookAtTarget != null)
        {
            // The look target is the head position mirrored through the canvas, which points the
            // canvas's forward axis straight away from the head; e.g. canvas at (0,0,0) and head
            // at (0,1,2) give target (0,-1,-2).
            canvasTransform.LookAt(2 * canvasTransform.position - lookAtTarget.GetComponent<PlayerMovement>().Head.transform.position);
        }
    }

    [TargetRpc]
    public void GenerateResult(NetworkConnection caller)
    {
        ItemGeneration generator = caller.identity.GetComponent<ItemGeneration>();

        // The handler is subscribed before the spawn call so it is in place when the event fires.
        generator.OnRawMaterialGenerated += HandleMaterial;

        if (oreResource)
        {
            generator.SpawnOre(materialType.ToString());
        }
        else
        {
            generator.SpawnRawHide(materialType.ToString());
        }

        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.RawMaterialsGathered, 1);
    }

    public void HandleMaterial(GameObject material)
    {
        // The handler unsubscribes before anything else, so one subscription hands over at most
        // one material; a null material is ignored.
        NetworkCommands.instance.GetComponent<ItemGeneration>().OnRawMaterialGenerated -= HandleMaterial;

        if (material != null)
        {
            NetworkCommands.instance.GetComponent<PlayerControl>().HoldGameObject(material);
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        // Only colliders with a PlayerControl on them or on a parent count; the last such player
        // to enter becomes the face target, and any such player leaving hides the label.
        if (!other.GetComponentInParent<PlayerControl>()) return;

        canvasTransform.gameObject.SetActive(true);
        lookAtTarget = other.transform;
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.GetComponentInParent<PlayerControl>()) return;

        canvasTransform.gameObject.SetActive(false);
        lookAtTarget = null;
    }
}
