/*
 * A networked customer walks to an order station, waits for its order to be taken, waits again for
 * delivery, then leaves. The owning client runs the state machine, countdowns and navigation in
 * Update and mirrors the results to everyone through Command-to-ClientRpc pairs; other instances
 * apply the received position, state and timers. Interact is the player entry point: the first
 * call takes the order, and a later call with an item scores it and sends CmdCompleteOrder.
 * Expired countdowns end the order as missed, and CompleteOrder hangs on OnTargetReached so the
 * customer and its objects are destroyed once it reaches the exit.
 */
using Mirror;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

public class Customer : NetworkBehaviour, IInteractable
{
    /// <summary>
    /// Entering walks to the wait point before the order is taken, WaitingAwayFromCounter heads to
    /// the exit point after it is taken, WaitingAtCounter returns to the pickup point, and Leaving
    /// heads to the exit for good.
    /// </summary>
    public enum CustomerState
    {
        Entering,
        Leaving,
        WaitingAtCounter,
        WaitingAwayFromCounter
    }

    public OrderStation orderStation; 
    public Animator animator;
    public CharacterController controller;
    public string Name;
    /// <summary>
    /// Three countdowns in seconds: x ticks while Entering before the order is taken, y while
    /// WaitingAwayFromCounter, z while WaitingAtCounter. Only the authority decrements them; other
    /// instances receive them through CmdSyncOrderTime.
    /// </summary>
    public Vector3 orderTimes;

    // Item the customer expects to receive
    public Item targetItem;
    public OrderData orderData;
    public OrderPaper orderPaper;

    public Vector3 targetPoint;
    public GameObject bubble;
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI bubbleText;
    public CustomerState state;

    private bool CompletedOrder = false; // Bool to check if they are in the completion process
    private GameObject incomingItem;
    private float score;
    /// <summary>
    /// Latches so arrival handling runs once per target; RpcSetState clears it on every state
    /// change so the next target triggers it again.
    /// </summary>
    private bool reachedTarget;
    public Action OnTargetReached;
    private bool orderTaken;

    public Action OnAuthorityStart;
    public Action<bool> OnOrderStationReached;
    public Action<Customer, OrderData> OnOrderTaken;
    public Action<Customer, OrderData> OnOrderCompleted;

    private NavMeshAgent navAgent;
    private TargetIndicator indicator;

    private void Awake()
    {
        targetPoint = transform.position;
        orderStation = FindObjectOfType<OrderStation>();
        navAgent = GetComponent<NavMeshAgent>();

        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }

    private void Start()
    {
   
    }

    /// <summary>
    /// Every path returns null. With no order taken, this takes it; afterwards it only reacts when
    /// an Item is offered in parameters[0] and no completion is in progress.
    /// </summary>
    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
    {
        Debug.Log("Interact Customer");
        // Ignoring a leaving customer stops a finished order from being taken or delivered a
        // second time.
        if (state == CustomerState.Leaving) return null;
        if (!orderTaken)
        {
            // Gave Order / Paper to customer
            GiveOrder();
            UpdateCustomerStat(caller.GetComponent<NetworkIdentity>().connectionToClient);
            orderTaken = true;
        }
        else
        {
            // parameters[0] is the offered object; a null array or empty first slot makes the
            // interaction do nothing.
            if (parameters != null && parameters[0] != null)
            {
                Item containerItem = parameters[0].GetComponent<Item>();

                // Checks if player interacts with a valid item
                if (containerItem && CompletedOrder == false)
                {
                    // Custom orders are scored against targetItem, Generic orders against the
                    // requirements in orderData, both by the caller's ItemCrafting.
                    if (orderData.orderType == OrderType.Custom)
                    {
                        score = caller.GetComponent<ItemCrafting>().CompareItems(targetItem, containerItem);
                    }
                    else if (orderData.orderType == OrderType.Generic)
                    {
                        score = caller.GetComponent<ItemCrafting>().CompareRequirement(orderData, containerItem);
                    }

                    incomingItem = parameters[0];
                    // The item goes by NetworkIdentity so every client can find and carry the same
                    // object.
                    CmdCompleteOrder(caller.GetComponent<NetworkIdentity>(), true, score, incomingItem.GetComponent<NetworkIdentity>());

                    UpdateCustomerStat(caller.GetComponent<NetworkIdentity>().connectionToClient);
                }

            }
         }
        return null;
    }

    public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0)
    {
        return null;
    }

    public override void OnStartAuthority()
    {
        OnAuthorityStart?.Invoke();
    }

    private void Update()
    {
        // Only the owning client moves and times the customer, and not while returning to the
        // lobby; the label, carried item, paper text and indicator below update on every instance.
        if (hasAuthority && !GameManager.instance.ReturningToLobby)
        {
            // Update Target transform
            switch (state)
            {
                // The target is recomputed each frame; FindOpenSpotAround steps along the
                // station's right axis so queued customers spread out, and the pickup point steps
                // the opposite way.
                case CustomerState.Entering:
                    // Go To Order Station
                    targetPoint = FindOpenSpotAround(orderStation.waitPoint.position, orderStation.transform.right); 
                    break;
                case CustomerState.Leaving:
                    targetPoint = orderStation.exitPoint.position;
                    break;
                case CustomerState.WaitingAtCounter:
                    targetPoint = FindOpenSpotAround(orderStation.pickupPoint.position, -orderStation.transform.right);
                    break;
                case CustomerState.WaitingAwayFromCounter:
                    targetPoint = orderStation.exitPoint.position;
                    break;
            }

            // The agent is disabled while standing away from the counter, so no destination is set
            // then.
            if (navAgent.enabled)
            {
                navAgent.destination = targetPoint;
            }

            // Update Waiting Timer
            if (orderTimes.x > 0 && state == CustomerState.Entering && orderTaken == false)
            {
                orderTimes.x -= Time.deltaTime;

                // When x runs out the order is reported missed with no caller or item, and
                // CompleteOrder is queued so the customer is destroyed on reaching the exit.
                if(orderTimes.x <= 0)
                {
                    CmdDestroyIndicator();
                    CmdCompleteOrder(null, false, 0, null);
                    OnTargetReached += CompleteOrder;
                    SetState(CustomerState.Leaving);
                }
            }
            else if (orderTimes.y > 0 && state == CustomerState.WaitingAwayFromCounter)
            {
                orderTimes.y -= Time.deltaTime;

                // Controller and agent were disabled on arrival at the exit point, so they must be
                // re-enabled before walking back to the counter.
                if (orderTimes.y <= 0)
                {
                    CmdSetCharacterController(true);
                    SetState(CustomerState.WaitingAtCounter);
                }
            }
            else if (orderTimes.z > 0 && state == CustomerState.WaitingAtCounter)
            {
                orderTimes.z -= Time.deltaTime;

                if (orderTimes.z <= 0)
                {
                    CmdDestroyIndicator();
                    CmdCompleteOrder(null, false, 0, null);
                    OnTargetReached += CompleteOrder;
                    SetState(CustomerState.Leaving);
                }
            }

            // Sent every frame; RpcSyncOrderTime skips the owner so its own countdown is never
            // overwritten.
            CmdSyncOrderTime(orderTimes);


            // Movement Speed
            Vector3 direction = (targetPoint - transform.position).normalized;

            //Check if target point has been reached
            if (Vector3.Distance(targetPoint, transform.position) < 0.1f)
            {
                if(reachedTarget == false)
                {
                    transform.position = targetPoint;
                    reachedTarget = true;
                    OnTargetReached?.Invoke();

                    // Customer Controls Bubble / indicator if they've reached a counter
                    if (state == CustomerState.Entering || state == CustomerState.WaitingAtCounter)
                    {
                        InvokeOnOrderStationReached();
                    }
                    else if(state == CustomerState.WaitingAwayFromCounter)
                    {
                        CmdSetCharacterController(false);
                    }
                }

                // A zero direction marks standing still, which lets the check below turn the
                // customer toward the station.
                direction = Vector3.zero;
            }

            if (navAgent.enabled)
            {
                animator.SetFloat("Speed", navAgent.velocity.magnitude);
                // MotionSpeed is a quarter of the speed, so 2 units per second gives 0.5.
                animator.SetFloat("MotionSpeed", navAgent.velocity.magnitude / 4);
            }

            if (direction == Vector3.zero)
            {
                if(state == CustomerState.WaitingAtCounter || state == CustomerState.Entering)
                {
                    transform.LookAt(orderStation.transform, Vector3.up);
                }
            }

            CmdSetPosition(transform.position, transform.rotation);
        }
     
        // Face name towards player
        NameText.transform.LookAt( 2 * NameText.transform.position - NetworkCommands.instance.GetComponent<PlayerMovement>().Head.transform.position);

        if (CompletedOrder && incomingItem != null)
        {
            // The delivered item rides one unit forward and one unit up from the customer while
            // the completion plays out.
            incomingItem.transform.position = transform.position + (transform.forward + transform.up) * 1;
        }

        if (orderPaper)
        {
            // Shows y + z truncated and clamped to 0..9999; with y = 0 and z = 12.7 it shows 12,
            // and negative totals show 0.
            orderPaper.orderTimeText.text = Mathf.Clamp((int)(orderTimes.y + orderTimes.z), 0, 9999).ToString();
        }

        if (indicator)
        {
            // Flickers once the post-order time is 10 seconds or less; before the order is taken,
            // x drives the flicker instead.
            if (orderTimes.y + orderTimes.z <= 10)
            {
                indicator.GetComponent<TargetIndicator>().SetFlicker(orderTimes.y + orderTimes.z);
            }
            else if (!orderTaken && orderTimes.x <= 10)
            {
                indicator.GetComponent<TargetIndicator>().SetFlicker(orderTimes.x);
            }
        }

    }

    private void GiveOrder()
    {
        // Unsubscribing is harmless when GiveOrder was never subscribed to OnAuthorityStart.
        OnAuthorityStart -= GiveOrder;

        // Move Order Paper
        CmdMoveOrderPaper(orderStation.transform.position + (Vector3.up * 2F), true);

        // Set Customer State Waiting Away From Counter
        SetState(CustomerState.WaitingAwayFromCounter);

        // Send Bubble info over network
        CmdSetBubble(false, "{NULL}");

        //Destroy Indicator
        if (indicator)
        {
            // Runs through the server so every client removes its own local indicator.
            CmdDestroyIndicator();
        }
    }

    /// <summary>
    /// Unsubscribes first so arriving at a later target does not run this again; each object is
    /// destroyed on the server so all clients lose it.
    /// </summary>
    private void CompleteOrder()
    {
        OnTargetReached -= CompleteOrder;

        // Delete objects
        if (incomingItem) { CmdDestroyObject(incomingItem); }
        if (orderPaper) { CmdDestroyObject(orderPaper.gameObject); }
        if (targetItem) { CmdDestroyObject(targetItem.gameObject);}
        if (gameObject) { CmdDestroyObject(gameObject); }
    }

    private void InvokeOnOrderStationReached()
    {
        // Listeners learn whether this is a first arrival or a pickup; -1 stands in when there is
        // no order paper.
        OnOrderStationReached?.Invoke(orderTaken);

        if (!orderTaken)
        {
            // Tell the player that they are there to get an order
            SetBubble(true, "?");
            NetworkCommands.instance.ShowNetworkPopup("Customer ready to order", 0.3f);
        }
        else
        {
            // Display their order number
            SetBubble(true, "Order #" + (orderPaper != null ? orderPaper.Id : -1));
            NetworkCommands.instance.ShowNetworkPopup("Customer waiting for Order #" + (orderPaper != null ? orderPaper.Id : -1), 0.3f);
        }

        // Tell the server to create a target indicator
        CmdHandleCustomerReachedStation(orderTaken);
    }

    // Found a way to get a funtion called on both so there's no need for a seperate rpc
    [Command]
    void CmdHandleCustomerReachedStation(bool orderTaken)
    {
        RpcHandleCustomerReachedStation(orderTaken);
    }
    /// <summary>
    /// Runs on every client, each building its own indicator; key orders are tinted light red (1,
    /// 0.5, 0.5).
    /// </summary>
    [ClientRpc]
    void RpcHandleCustomerReachedStation(bool orderTaken)
    {
        Color color = new Color(1, 1, 1, 1);

        if (orderData.keyOrder)
        {
            color = new Color(1, 0.5f, 0.5f, 1);
        }

        // Create Mission Indicator, Flicker it when time is running out
        indicator = FindObjectOfType<UISpawner>().AddTargetIndicator(gameObject, new Vector3(0, 2.1f, 0), color, "?");

        if (!orderTaken)
        {
            indicator.SetText(color, "?");
        }
        else
        {
            indicator.SetText(color, "Order #" + orderData.baseOrder.orderNumber);
        }
    }

    /// <summary>
    /// The local assignment lets the owner's Update react this frame; the RPC echoes the state to
    /// all clients and clears reachedTarget.
    /// </summary>
    public void SetState(CustomerState state)
    {
        this.state = state; 
        CmdSetState(state);
    }

    [Command]
    void CmdSetState(CustomerState state)
    {
        RpcSetState(state);
    }

    [ClientRpc]
    void RpcSetState(CustomerState state)
    {
        this.state = state;
        reachedTarget = false;
    }

    private void SetBubble(bool active, string text)
    {
    }

    [Command]
    private void CmdSetBubble(bool active, string text)
    {
        RpcSetBubble(active, text);
    }
    [ClientRpc]
    void RpcSetBubble(bool active, string text)
    {
        bubble.SetActive(active);
        bubbleText.text = text;
    }

    [Command]
    private void CmdSyncOrderTime(Vector3 times)
    {
        RpcSyncOrderTime(times);
    }
    [ClientRpc]
    void RpcSyncOrderTime(Vector3 times)
    {
        if(hasAuthority == false)
        {
            orderTimes = times;
        }
    }

    [Command]
    private void CmdMoveOrderPaper(Vector3 position, bool orderTaken)
    {
        RpcMoveOrderPaper(position, orderTaken);
    }
    [ClientRpc]
    void RpcMoveOrderPaper(Vector3 position, bool orderTaken)
    {
        // Move Order Paper
        orderPaper.transform.position = position;
        // Looking at a point straight below points the paper's forward axis down; turning
        // kinematic off lets physics drop it.
        orderPaper.transform.LookAt(orderPaper.transform.position - Vector3.up);
        orderPaper.GetComponent<Rigidbody>().isKinematic = false;
        this.orderTaken = orderTaken;
        OnOrderTaken?.Invoke(this, orderData);
    }

    /// <summary>
    /// Runs on the server: broadcasts the result, forces Leaving, takes the held object from a
    /// delivering player, returns the name to customerNames and reports stats. A null caller, as
    /// with timeouts, skips taking anything.
    /// </summary>
    [Command]
    void CmdCompleteOrder(NetworkIdentity caller, bool completed, float score, NetworkIdentity itemIdentity)
    {
        RpcCompleteOrder(completed, score, itemIdentity);

        // Set State to leaving
        state = CustomerState.Leaving;
        RpcSetState(CustomerState.Leaving);

        // Remove-then-add keeps exactly one subscription even if this runs twice.
        OnTargetReached -= CompleteOrder;
        OnTargetReached += CompleteOrder;

        //Take items from the station player
        if (caller != null)
        {
            RpcTakeHoldObject(caller.connectionToClient);
        }

        // Set Bubble
        RpcSetBubble(true, "Leaving");

        // Add customer to waiting list
        NetworkCommands.instance.GetComponent<OrderManager>().customerNames.Add(name);

        if (!completed)
        {
            NetworkCommands.instance.ShowNetworkPopup("Missed " + (orderData.keyOrder ? "Key " : "") + "Order!", 0.3f);
        }

        //Update Stats, subscribers to event are on client and server so no Command Required
        GameManager.instance.OnOrderCompleted?.Invoke(orderData, completed, score);
    }

    [ClientRpc]
    void RpcCompleteOrder(bool completed, float score, NetworkIdentity itemIdentity)
    {
        // With CompletedOrder true, Update carries incomingItem; kinematic with no collisions, it
        // follows without physics interfering.
        CompletedOrder = completed;
        incomingItem = itemIdentity != null ? itemIdentity.gameObject : null;

        if (incomingItem)
        {
            incomingItem.GetComponent<Rigidbody>().isKinematic = true;
            incomingItem.GetComponent<Rigidbody>().detectCollisions = false;
        }

        OnOrderCompleted?.Invoke(this, orderData);

        // Only successful orders add to OrdersCompleted in each client's save data.
        if (completed) SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.OrdersCompleted, 1);
    }

    [TargetRpc]
    void RpcTakeHoldObject(NetworkConnection caller)
    {
        // Runs only on the delivering player's client, making that player release the item.
        GetComponent<CharacterController>().detectCollisions = false;
        caller.identity.GetComponent<PlayerControl>().ThrowHoldObject(0);
    }

    [Command]
    void CmdSetPosition(Vector3 pos, Quaternion rotation)
    {
        // Position messages can still arrive after the customer is destroyed, so those are
        // dropped.
        if (gameObject == null) return;
        RpcSetPosition(pos, rotation);
    }
    [ClientRpc]
    void RpcSetPosition(Vector3 pos, Quaternion rotation)
    {
        // Sync position and rotation across network
        if (!hasAuthority)
        {
            transform.position = pos;
            transform.rotation = rotation;
        }
    }

    [Command]
    void CmdSetCharacterController(bool enabled)
    {
        RpcSetCharacterController(enabled);
    }
    [ClientRpc]
    void RpcSetCharacterController(bool enabled)
    {
        // Controller and agent are always switched together, so navigation and collision stay in
        // step.
        GetComponent<CharacterController>().enabled = enabled;
        navAgent.enabled = enabled;
    }

    //Check if there is a customer or order station at a position
    public bool CheckPosition(Vector3 position)
    {
        // Check for Collision, if there is a collider
        if (Physics.CheckSphere(position, 0.1f, ~0, QueryTriggerInteraction.Ignore)) 
        {
            // If its this customer return false
            if (
                Physics.SphereCast(position + transform.up, 0.1f, -transform.up, out RaycastHit hit, 1, ~0, QueryTriggerInteraction.Ignore) 
                && hit.collider.transform == transform)
            {
                // A downward sphere cast from one unit above that first hits this customer's own
                // collider means the overlap is only itself, so the spot counts as free.
                return false;
            }

            return true;
        }

        return false;
    }
    /// <summary>
    /// Tries position + offset * i for i = 0..4, testing one unit above each spot; with a unit
    /// offset those are 0 to 4 units out. If all are taken, the last candidate, four offsets out,
    /// is returned anyway.
    /// </summary>
    public Vector3 FindOpenSpotAround(Vector3 position, Vector3 offset)
    {
        int maxLoops = 5;
        Vector3 finalPosition = position;

        for (int i = 0; i < maxLoops; i++)
        {
            finalPosition = position + offset * i;

            if (CheckPosition(finalPosition + new Vector3(0, 1, 0)) == false)
            {
                return finalPosition;
            }            
        }

        return finalPosition;
    }

    [Command]
    void CmdDestroyObject(GameObject obj)
    {
        // Objects already destroyed or null are skipped.
        if (!obj) { return; }

        NetworkServer.Destroy(obj);
    }

    public void InitializeHighlight()
    {
        foreach (MeshRenderer child in GetComponentsInChildren<MeshRenderer>())
        {
            if (child.GetComponent<Outline>() == null)
            {
                // Outlines start at width zero so nothing shows until a highlight widens them.
                child.gameObject.AddComponent<Outline>();
                Outline outline = child.gameObject.GetComponent<Outline>();
                outline.OutlineMode = Outline.Mode.OutlineVisible;
                outline.OutlineWidth = 0;
            }
        }
    }

    [Command]
    void CmdDestroyIndicator()
    {
        RpcDestroyIndicator();
    }
    [ClientRpc]
    void RpcDestroyIndicator()
    {
        // Each client only has an indicator if it handled a station arrival.
        if (indicator)
        {
            indicator.DestroyIndicator();
        }
    }

    [TargetRpc]
    public void UpdateCustomerStat(NetworkConnection conn)
    {
        // As a TargetRpc it runs only on conn's client, crediting that player; Interact calls it
        // on both taking and delivering.
        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.OrdersManaged, 1);
    }

    private void OnDestroy()
    {
        // Removes this client's indicator so it does not outlive the customer.
        if (indicator)
        {
            indicator.DestroyIndicator();
        }
    }
}
