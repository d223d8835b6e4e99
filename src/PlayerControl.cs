/*
 * Drives the local player in a networked Mirror game. Input System callbacks feed movement, look,
 * zoom and jump values into PlayerMovement, while camera sphere casts choose what is highlighted,
 * interacted with, picked up or taken apart. Held objects follow a camera-mounted hold point, and
 * the throw force grows with how long the throw button is held. Interactions, hold-object changes,
 * deaths and revives are sent to the server by Commands and repeated to every client by
 * ClientRpcs. A death runs a five-second countdown in LateUpdate that ends in Revive.
 */
using System;
using Cinemachine;
using Mirror;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;
using TMPro;

/// <summary>
/// Most input handlers return early unless this is the local player and the options menu is closed.
/// Networked work goes through Command/ClientRpc pairs so that every client sees the same held
/// object, ragdoll and visibility.
/// </summary>
public class PlayerControl : NetworkBehaviour {
    [Header("Mouse Cursor Settings")]
    public bool cursorLocked = true;
    /// <summary>
    /// When false, look input is ignored so the cursor can move freely, for example while the
    /// options menu is open.
    /// </summary>
    public bool cursorInputForLook = true;

    private PlayerMovement playerMovement;
    private ItemCrafting itemCrafting;
    /// <summary>
    /// Set in OnStartAuthority from the camera's children. UpdateHoldObject moves it back and down
    /// while a throw charges, measured from originHoldPosition.
    /// </summary>
    private Transform targetHoldTransform;
    private Vector3 originHoldPosition;

    /// <summary>
    /// On the local player this is assigned directly. On remote copies RpcUpdateHoldObject mirrors
    /// it from the server.
    /// </summary>
    public GameObject HoldObject;
    private bool isThrowing;
    /// <summary>
    /// Time.time when the throw button was pressed. The time held since then is fed into
    /// throwCurve.
    /// </summary>
    private float throwTime;

    public Action<GameObject> OnThrowStart;
    public Action<GameObject> OnThrowHoldObject;
    public Action<GameObject> OnThrowHoldObjectCallback;

    public Action<PlayerControl> OnDeath;
    public Action OnRightCycle;
    public Action OnLeftCycle;

    /// <summary>
    /// Seconds left until revive. Any positive value means the player is dead and OnInteract is
    /// blocked.
    /// </summary>
    [HideInInspector] public float deathTime = 0.0f;
    [HideInInspector] public GameObject sensedGameObject;
    /// <summary>
    /// Last successful hit from SenseObjects. It is not cleared when nothing is hit, so it can go
    /// stale.
    /// </summary>
    [HideInInspector] public RaycastHit hit;

    /// <summary>
    /// Maps seconds held to throw strength. Its last key's time caps how long charging counts.
    /// </summary>
    public AnimationCurve throwCurve;

    public Order testOrder;

    private bool lockCursor;

    private GameObject ragDoll;

    private Vector3 targetDeathCameraPos;

    [HideInInspector] public bool isCrafting = false;

    private void Start() {
        // The player object survives scene loads, which is why scene changes are handled through
        // the sceneLoaded subscription.
        DontDestroyOnLoad(gameObject);
    }

    public void InitializeLevel() {
        LockCursor(true);
        // Inside a level the own body casts shadows only, so the first-person camera does not see
        // it.
        GetComponentInChildren<SkinnedMeshRenderer>().shadowCastingMode = ShadowCastingMode.ShadowsOnly;
    }

    public void DeinitializeLevel() {
        // Passing true as the second argument forces the unlock even when RoomPlayer.InGame is
        // false.
        LockCursor(false, true);
        GetComponentInChildren<SkinnedMeshRenderer>().shadowCastingMode = ShadowCastingMode.On;
    }

    public override void OnStartAuthority() {
        PlayerInput playerInput = GetComponent<PlayerInput>();
        playerMovement = GetComponent<PlayerMovement>();
        itemCrafting = GetComponent<ItemCrafting>();

        LockCursor(true);
        // Caps the frame rate at the monitor's refresh rate.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;

        targetHoldTransform = playerMovement._Camera.transform.Find("Target Hold Position");
        // Remembered so that UpdateHoldObject can offset from the same rest position every frame.
        originHoldPosition = targetHoldTransform.localPosition;

        SceneManager.sceneLoaded += OnSceneChanged;

        base.OnStartAuthority();
    }

    private void Update() {
        // Also blocks input while a GameManager exists but does not yet allow the game to start.
        // With no GameManager, input goes through.
        if (!isLocalPlayer || (GameManager.instance != null && !GameManager.instance.CanStartGame)) {
            return;
        }

        // Holding LeftShift turns on extra key shortcuts: spawning items and materials, comparing
        // items, spawning orders, toggling the HUD, completing the level and dying.
        if (Input.GetKey(KeyCode.LeftShift)) {
            if (Input.GetKeyDown(KeyCode.E)) {
                GetComponent<ItemGeneration>().SpawnRandomItemComponent(Input.GetKey(KeyCode.LeftControl));
            }

            if (Input.GetKeyDown(KeyCode.R)) {
                GetComponent<ItemGeneration>().SpawnLeatherMaterial("DeerLeather");
                GetComponent<ItemGeneration>().SpawnIngotMaterial("Iron");
            }

            if (Input.GetKeyDown(KeyCode.T)) {
                GetComponent<ItemGeneration>().SpawnOre("IronOre");
                GetComponent<ItemGeneration>().SpawnOre("CopperOre");
                GetComponent<ItemGeneration>().SpawnRawHide("RawDeerLeather");
            }

            if (Input.GetKeyDown(KeyCode.V)) {
                // V compares the item under the crosshair with the held item, and only when both
                // belong to an Item.
                if (sensedGameObject && sensedGameObject.GetComponentInParent<Item>() != null && HoldObject && HoldObject.GetComponentInParent<Item>() != null) {
                    GetComponent<ItemCrafting>().CompareItems(sensedGameObject.GetComponentInParent<Item>(), HoldObject.GetComponentInParent<Item>());
                }
            }

            if (Input.GetKeyDown(KeyCode.G) && testOrder is CustomOrder) {
                GetComponent<OrderManager>().SpawnOrder(testOrder);
            }

            if (Input.GetKeyDown(KeyCode.H)) {
                FindObjectOfType<HUD>()?.SetHudVisible(!FindObjectOfType<HUD>().Visible);
            }

            // Order spawning and level completion are only available on the server.
            if (Input.GetKeyDown(KeyCode.O) && isServer) {
                Order order = GameManager.instance.levelData.GetNormalOrders()[UnityEngine.Random.Range(0, GameManager.instance.levelData.GetNormalOrders().Count)].order;
                GetComponent<OrderManager>().SpawnOrder(order);
            }


            if (Input.GetKeyDown(KeyCode.L) && isServer) {
                NetworkCommands.instance.InvokeLevelCompleted();
            }

            if (Input.GetKeyDown(KeyCode.K)) {
                Die("Oh No...");
            }
        }

        // Clicking back into the game re-locks the cursor and re-enables look, unless the game is
        // returning to the lobby or crafting is open.
        if (Input.GetMouseButtonDown(0) && ValidateControl() && GameManager.instance && !GameManager.instance.ReturningToLobby && !isCrafting) {
            LockCursor(true);
            cursorInputForLook = true;
        }

        // Runs every frame for the local player, so the crafting preview follows both the sensed
        // object and the held object.
        GetComponent<ItemCrafting>().ShowItemPreview(sensedGameObject, HoldObject, hit);
    }

    private void LateUpdate() {
        if (deathTime > 0.0f) {
            // Moves the body toward the death camera point. The factor 0.9 * deltaTime covers a
            // small share of the remaining gap each frame, which eases the motion.
            transform.position = Vector3.Lerp(transform.position, targetDeathCameraPos, 0.9f * Time.deltaTime);

            deathTime -= Time.deltaTime;

            // Revives once less than two frames of time remain, instead of waiting for exactly
            // zero. At 60 fps (deltaTime ≈ 0.0167) the threshold is about 0.033 s.
            if (deathTime <= Time.deltaTime * 2.0f) {
                deathTime = 0.0f;
                Revive();
            }
        }
    }

    public void OnSceneChanged(Scene newScene, LoadSceneMode loadSceneMode) {
        if (!isLocalPlayer) {
            return;
        }

        // Every scene other than "Lobby" counts as a level.
        if (newScene.name != "Lobby") {
            InitializeLevel();
        }
        else {
            DeinitializeLevel();
        }
    }

    private void OnMove(InputValue value) {
        if (!ValidateControl()) {
            return;
        }

        playerMovement.move = value.Get<Vector2>();
    }

    private void OnLook(InputValue value) {
        if (!ValidateControl())
        {
            return;
        }

        if (cursorInputForLook) {
            playerMovement.look = value.Get<Vector2>();
        }

        // Sensing runs on every look event, so highlights update only when look input arrives.
        SenseObjects();
    }

    private void SenseObjects() {
        if (!ValidateControl()) {
            return;
        }

        Tuple<bool, RaycastHit> rayResult = RayCastFromCamera();
        var hitSomething = rayResult.Item1;
        var raycastHit = rayResult.Item2;

        if (hitSomething) {
            if (sensedGameObject != null)
            {
                // The old highlight is cleared when the crosshair moves to a different
                // interactable, or to another collider of an Item, so single parts of an item can
                // be highlighted separately.
                if (raycastHit.collider.GetComponentInParent<IInteractable>() != sensedGameObject.GetComponentInParent<IInteractable>() || (sensedGameObject != raycastHit.collider.gameObject && sensedGameObject.GetComponentInParent<Item>()))
                {
                    InteractableOutline.Interactable.ClearHighlight(sensedGameObject);
                }
            }

            sensedGameObject = raycastHit.collider.gameObject;

            // No highlight is shown while an Item is held and another Item is sensed. In that case
            // ShowItemPreview in Update handles the feedback.
            if (!(HoldObject != null && HoldObject.GetComponent<Item>() && sensedGameObject.GetComponentInParent<Item>() != null)) {
                InteractableOutline.Interactable.ShowHighlight(sensedGameObject);
            }

            hit = raycastHit;
        }
        else {
            if (sensedGameObject != null) {
                InteractableOutline.Interactable.ClearHighlight(sensedGameObject);
            }
                
            // hit is left as it was, so any code reading it must check sensedGameObject first.
            sensedGameObject = null;
        }
    }

    private void OnInteract(InputValue value) {
        if (!ValidateControl() || deathTime > 0.0f) {
            return;
        }

        if (value.isPressed)
        {
            Tuple<bool, RaycastHit> rayResult = RayCastFromCamera();
            var hitSomething = rayResult.Item1;
            var raycastHit = rayResult.Item2;

            if (hitSomething && raycastHit.collider.GetComponentInParent<IInteractable>() != null) {
                // Holdable targets are handled on this client. The returned object is then claimed
                // for this player through NetworkCommands.
                if (raycastHit.collider.GetComponentInParent<IHoldable>() != null) {
                    GameObject result = raycastHit.collider.GetComponentInParent<IInteractable>().Interact(gameObject, new[] { HoldObject }, 0);

                    if (result != null) {
                        NetworkCommands.instance.GainAuthorityForLocalPlayer(result.GetComponent<NetworkIdentity>());
                    }
                }
                else {
                    // A SubInteractable supplies an id that selects which part of the target was
                    // used. Anything else uses 0.
                    int id = raycastHit.collider.GetComponentInParent<SubInteractable>() ? raycastHit.collider.GetComponentInParent<SubInteractable>().interactId : 0;
                    CmdInteract(GetComponent<NetworkIdentity>(), raycastHit.collider.GetComponentInParent<NetworkIdentity>(), HoldObject != null ? HoldObject.GetComponent<NetworkIdentity>() : null, id);
                }
            }
        }
    }

    public Tuple<bool, RaycastHit> RayCastFromCamera() {
        // A sphere cast with radius 0.05 reaching 3 units, against the "Interactable" layer only,
        // which makes small targets easier to hit.
        bool hitSomething = Physics.SphereCast(Camera.main.ScreenPointToRay(Input.mousePosition), 0.05f, out RaycastHit hit, 3f, LayerMask.GetMask("Interactable"));

        // Casts back toward the camera on the "Default" layer, ignoring triggers. If something
        // solid lies within 2 units of the hit point, the hit counts as blocked, so objects behind
        // walls cannot be used.
        if (hitSomething && Physics.Raycast(hit.point, Camera.main.transform.position - hit.point, 2f, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore)) {
            hitSomething = false;
        }

        return new Tuple<bool, RaycastHit>(hitSomething, hit);
    }

    private void OnCycleRight(InputValue value) {
        OnRightCycle?.Invoke();
    }

    private void OnCycleLeft(InputValue value) {
        OnLeftCycle?.Invoke();
    }

    [Command]
    private void CmdInteract(NetworkIdentity caller, NetworkIdentity targetObject, NetworkIdentity parameter, int id) {
        // Runs on the server. The held object is passed as a one-element array, or as null when
        // nothing is held.
        targetObject.GetComponentInChildren<IInteractable>().Interact(gameObject, parameter != null ? new[] {parameter.gameObject} : null, id);
    }

    private void OnThrow(InputValue value) {
        if (!ValidateControl()) {
            return;
        }

        if (HoldObject != null) {
            // Pressing starts charging and releasing throws. A release without a matching press,
            // for example after an object was picked up while the button was down, does nothing.
            if (value.isPressed) {
                OnThrowStart?.Invoke(HoldObject);
                isThrowing = true;
                throwTime = Time.time;
            }
            else {
                if (isThrowing) {
                    ThrowHoldObject();
                }
            }
        }
        else {
            // With empty hands, pressing on an ItemComponent detaches it from its item. The
            // highlight is cleared on the root object because the part is leaving that hierarchy.
            if (HoldObject == null && sensedGameObject != null && sensedGameObject.GetComponentInParent<ItemComponent>() && value.isPressed) {
                InteractableOutline.Interactable.ClearHighlight(sensedGameObject.transform.root.gameObject);
                itemCrafting.DisconnectComponent(sensedGameObject.GetComponentInParent<ItemComponent>());
            }
            else {
                if (value.isPressed) {
                    Tuple<bool, RaycastHit> rayResult = RayCastFromCamera();
                    var hitSomething = rayResult.Item1;
                    var raycastHit = rayResult.Item2;

                    if (hitSomething && raycastHit.collider.GetComponentInParent<IInteractable>() != null) {
                        // On any other interactable, pressing with empty hands sends an UnInteract
                        // request to the server.
                        CmdUnInteract(GetComponent<NetworkIdentity>(), raycastHit.collider.GetComponentInParent<NetworkIdentity>(), HoldObject != null ? HoldObject.GetComponent<NetworkIdentity>() : null);
                    }
                }
            }
        }
    }

    [Command]
    private void CmdUnInteract(NetworkIdentity caller, NetworkIdentity targetObject, NetworkIdentity parameter) {
        targetObject.GetComponentInChildren<IInteractable>().UnInteract(gameObject, parameter != null ? new[] { parameter.gameObject } : null, 0);
    }

    private void OnZoom(InputValue value) {
        if (!ValidateControl()) {
            return;
        }

        float v = value.Get<float>();
        // Positive scroll zooms in and negative scroll zooms out. Zero, which is sent when
        // scrolling stops, leaves zoom unchanged.
        if (v > 0.0f) {
            playerMovement.zoom = true;
        }
        else {
            if (v < 0.0f) {
                playerMovement.zoom = false;
            }
        }
    }

    public bool ValidateControl() {
        if (!isLocalPlayer || (GameManager.instance != null && GameManager.instance.InOptions)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A modifier of 1 is a normal throw. A modifier of 0 drops the object with no force, as used
    /// by DestroyHoldObject and Die.
    /// </summary>
    public void ThrowHoldObject(float modifier = 1.0f) {
        if(HoldObject == null || GameManager.instance.InOptions) {
            return;
        }

        // The ParentConstraint and kinematic state come from UpdateHoldObject. Both must be
        // removed before physics can move the object.
        Destroy(HoldObject.GetComponent<ParentConstraint>());
        HoldObject.GetComponent<NetworkMovable>().SetKinematic(false);
        HoldObject.GetComponent<Rigidbody>().velocity = Vector3.zero;

        Vector3 force = Vector3.zero;

        if (modifier != 0.0f) {
            var dir = CalculateThrowDirection();
            // The time held is clamped to the curve's last key. Holding longer than that gives no
            // extra force.
            var curveForce = throwCurve.Evaluate(Mathf.Clamp(Time.time - throwTime, 0.0f, throwCurve.keys[throwCurve.keys.Length - 1].time));

            // Only throws reaching a curve value of at least 0.35 are counted in the Throws
            // statistic.
            if (curveForce >= 0.35f && modifier != 0.0f) {
                SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.Throws, 1f);
            }

            // The aim direction times 10, plus a lift along camera up, is scaled by the charge.
            // Half the player's own velocity is then added. For a charge of 0.5 standing still,
            // the force is dir*5 + up*0.5.
            force = ((dir * 10) + playerMovement._Camera.transform.up) * curveForce + playerMovement.controller.velocity / 2;
        }

         HoldObject.GetComponent<NetworkMovable>().AddForce(force * modifier, ForceMode.Impulse);
        HoldObject.GetComponent<IHoldable>().Drop(gameObject);
        OnThrowHoldObject?.Invoke(HoldObject);

        CmdServerThrowCallback(HoldObject.GetComponent<NetworkIdentity>());

        // Cleared only after the drop, the event and the server callback have used HoldObject.
        HoldObject = null;

        CmdUpdateHoldObject(null);

        isThrowing = false;
    }

    public Vector3 CalculateThrowDirection() {
        // Aims at whatever the crosshair hits within 30 units, on every layer, ignoring triggers.
        var didHit = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 30f, ~0, QueryTriggerInteraction.Ignore);
        Vector3 dir = Camera.main.transform.forward;

        if(didHit) {
            dir = (hit.point - HoldObject.transform.position).normalized;

            // Near targets blend toward camera forward, far ones toward the hit point. The weight
            // is clamp(distance*4, 4, 30)/30: at 0.5 units it is 0.133, at 5 units 0.667, and from
            // 7.5 units on it is 1.
            dir = Vector3.Lerp(playerMovement._Camera.transform.forward, dir, Mathf.Clamp(hit.distance * 4, 4, 30) / 30);
        }
        else {
            // With no hit, aims at a point 15 units ahead of the camera from the object's
            // position.
            dir = (Camera.main.transform.position + Camera.main.transform.forward * 15 - HoldObject.transform.position).normalized;
        }

        return dir;
    }

    private void OnJump(InputValue value) {
        if (!isLocalPlayer) {
            return;
        }
        playerMovement.jump = value.isPressed;
    }

    private void OnSprint(InputValue value) {
        if (!isLocalPlayer) {
            return;
        }
        playerMovement.sprint = value.isPressed;
    }

    private void OnOptions(InputValue value) {
        if(!isLocalPlayer || !GameManager.instance.CanStartGame || GameManager.instance.ReturningToLobby) {
            return;
        }

        // Shift plus the options key only frees the mouse from look input and leaves the menu
        // state unchanged.
        if (Input.GetKey(KeyCode.LeftShift)) {
            cursorInputForLook = false;
            return;
        }

        GameManager.instance.SetOptions(!GameManager.instance.InOptions);

        if (GameManager.instance.InOptions) {
            LockCursor(false, true);
            cursorInputForLook = false;
        } else {
            LockCursor(true, true);
            cursorInputForLook = true;
        }        
    }

    private void LockCursor(bool locked, bool authoritive = false) {
        // Cursor changes apply only while RoomPlayer.InGame is true or when forced. Holding
        // LeftShift always leaves the cursor as it is.
        if ((GetComponent<RoomPlayer>().InGame || authoritive) && !Input.GetKey(KeyCode.LeftShift)) {
            Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        }
    }

    public void UpdateHoldObject() {
        // Only the client that has authority over the held object positions it. Other clients get
        // its position through networking.
        if(HoldObject != null && HoldObject.GetComponent<NetworkIdentity>().hasAuthority) {
            float force = throwCurve.Evaluate(Mathf.Clamp(Time.time - throwTime, 0.0f, throwCurve.keys[throwCurve.keys.Length - 1].time));
            float throwForce = isThrowing ? force : 0.0f;

            // Charging pulls the hold point down by force/40 and back by force/10. A curve value
            // of 1 gives (0, -0.025, -0.1).
            targetHoldTransform.localPosition = originHoldPosition + new Vector3(0, -throwForce / 40, -throwForce / 10);

            HoldObject.transform.position = targetHoldTransform.position;

            // The constraint is added once per pickup. Later calls rely on it to keep the object
            // attached to the hold point.
            if(HoldObject.GetComponent<ParentConstraint>() == null) {
                HoldObject.transform.position = targetHoldTransform.position;
                ParentConstraint constraint = HoldObject.AddComponent<ParentConstraint>();
                ConstraintSource source = new ConstraintSource();
                source.sourceTransform = targetHoldTransform;
                source.weight = 1;
                constraint.AddSource(source);

                constraint.constraintActive = true;
            }

            // Turns 20% of the way toward the camera's rotation on each call, so the held object
            // follows the view smoothly.
            HoldObject.transform.rotation = Quaternion.Lerp(HoldObject.transform.rotation, Camera.main.transform.rotation, 0.2f);

            if(!HoldObject.GetComponentInChildren<Rigidbody>().isKinematic) {
                HoldObject.GetComponent<NetworkMovable>().SetKinematic(true);
            }
        }
    }

    public void DestroyHoldObject()
    {
        if (HoldObject == null)
        {
            return;
        }

        // The reference is kept because ThrowHoldObject sets HoldObject to null.
        GameObject destroy = HoldObject;
        ThrowHoldObject(0.0f);

        NetworkCommands.instance.NetworkDestroy(destroy);
    }

    public void HoldGameObject(GameObject g) {
        if (g.GetComponent<IHoldable>() != null) {
            g.GetComponent<IHoldable>().Hold(gameObject);
            // The holdable's Hold is called first, then the held object is synced to the other
            // clients, then authority is requested.
            SetHoldObject(g);
            NetworkCommands.instance.GainAuthorityForLocalPlayer(g.GetComponent<NetworkIdentity>());
        }
        else {
            Debug.LogError("GameObject must contain IHoldable and NetworkIdentity to be able to be held");
        }
    }

    public void SetHoldObject(GameObject g) {
        HoldObject = g;
        CmdUpdateHoldObject(HoldObject != null ? HoldObject.GetComponent<NetworkIdentity>() : null);
    }

    [Command]
    public void CmdUpdateHoldObject(NetworkIdentity identity) {
        RpcUpdateHoldObject(identity);
    }

    [ClientRpc]
    public void RpcUpdateHoldObject(NetworkIdentity identity) {
        // The local player is skipped because it has already set HoldObject itself before sending
        // the Command.
        if (identity != null && !isLocalPlayer) {
            HoldObject = identity.gameObject;
        } else if(identity == null && !isLocalPlayer) {
            HoldObject = null;
        }
    }

    [Command]
    public void CmdServerThrowCallback(NetworkIdentity identity) {
        // Runs on the server instance, so handlers of this event see server-side throws.
        OnThrowHoldObjectCallback?.Invoke(identity.gameObject);
    }

    public void Die(string deathText) {
        HUD.instance.deathHUD.SetDeathHUD(deathText, this);
        // Drops any held object with no force before dying.
        ThrowHoldObject(0f);

        // The death camera target lies one unit behind the view and a quarter unit below it.
        targetDeathCameraPos = transform.position + -Camera.main.transform.forward - Camera.main.transform.up / 4;
        deathTime = 5.0f;

        CmdDie(deathText, playerMovement.controller.velocity);
        NetworkCommands.instance.ShowNetworkPopup(GetComponent<RoomPlayer>().DisplayName + " Fainted!", 1);
        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.Faints, 1f);
    }

    [Command]
    public void CmdDie(string deathText, Vector3 velocity) {
        // Spawns the "Ragdoll" prefab at the player's pose for every client.
        GameObject instantiatedObject = Instantiate(GameNetworkManager.instance.spawnablePrefabs["Ragdoll"], transform.position, transform.rotation);

        NetworkServer.Spawn(instantiatedObject);

        GetComponent<CharacterController>().enabled = false;

        RpcDie(deathText, instantiatedObject.GetComponent<NetworkIdentity>(), velocity);
    }

    [ClientRpc]
    public void RpcDie(string deathText, NetworkIdentity ragDollIdentity, Vector3 velocity) {
        GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        GetComponent<CharacterController>().enabled = false;

        foreach (Rigidbody r in ragDollIdentity.GetComponentsInChildren<Rigidbody>()) {
            // Each ragdoll body starts at 75% of the player's velocity at death, so the fall keeps
            // momentum.
            r.velocity = velocity * 0.75f;
        }

        // Stored so that CmdRevive can destroy the ragdoll, but only on instances where this Rpc
        // has run.
        ragDoll = ragDollIdentity.gameObject;

        transform.Find("Name Tag").gameObject.SetActive(false);
    }

    public void Revive() {
        // Respawns at the spawn location indexed by this player's RoomPlayer.playerIndex.
        transform.position = GameManager.instance.SpawnLocations[GetComponent<RoomPlayer>().playerIndex].position;

        CmdRevive();
    }

    [Command]
    private void CmdRevive() {
        RpcRevive();

        if (ragDoll) {
            NetworkServer.Destroy(ragDoll);
        }
    }

    [ClientRpc]
    private void RpcRevive() {
        GetComponent<CharacterController>().enabled = true;
        GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;

        ragDoll = null;

        transform.Find("Name Tag").gameObject.SetActive(true);

        // OnDeath is invoked on revive, on every client, after the body has been restored.
        OnDeath?.Invoke(this);
    }

    public void RemoveAllAuthority() {
        // Searches every NetworkIdentity in the scene and gives up authority over each one this
        // client holds, apart from the player's own.
        foreach (NetworkIdentity identity in GameObject.FindObjectsOfType<NetworkIdentity>()) {
            if(identity.hasAuthority && identity != GetComponent<NetworkIdentity>()) {
                NetworkCommands.instance.RemoveAuthorityForLocalPlayer(identity);
            }
        }
    }

    public override void OnStopClient() {
        base.OnStopClient();
    }
}
