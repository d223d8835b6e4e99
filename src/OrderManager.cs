/*
 * Creates customer orders on the server. SpawnOrder numbers each order and has ItemGeneration
 * build its item: custom orders finish later through the OnItemGenerated callback, while generic
 * orders finish at once. SpawnOrderPaper then hides the item, spawns the order paper and a
 * customer, and links them on every client through the Command/ClientRpc pairs. Customer names are
 * drawn without replacement from a text resource.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mirror;
using TMPro;

public class OrderManager : NetworkBehaviour
{

    /// <summary>
    /// Grows by one for each SpawnOrder call and becomes the order number.
    /// </summary>
    int OrderIndex;
    public System.Action<Customer, OrderData> OnOrderGenerated;
    public HashSet<string> customerNames;

    private void Start()
    {
        customerNames = new HashSet<string>();

        // Entries are split on '\n' only, and the HashSet keeps a single copy of any repeated
        // line.
        foreach (string name in new List<string>(Resources.Load<TextAsset>("Text Data/Customer Names").text.Split('\n')))
        {
            customerNames.Add(name);
        }
    }

    public string GetRandomName()
    {
        // Once every name has been handed out, Start rebuilds the set, so names repeat only after
        // a full pass.
        if (customerNames.Count == 0) Start();
        // ElementAt walks the set, so each pick costs time linear in the number of remaining
        // names.
        string newName = customerNames.ElementAt(Random.Range(0, customerNames.Count));
        customerNames.Remove(newName);
        return newName;
    }

    void Update()
    {

    }

    [Server]
    public void SpawnOrder(Order order)
    {
        OrderIndex += 1;

        if (order is CustomOrder)
        {
            // Keeps SpawnOrderPaper attached only once when several custom orders are pending;
            // SpawnOrderPaper detaches it and clears the flag.
            if (!Subscribed)
            {
                GetComponent<ItemGeneration>().OnItemGenerated += SpawnOrderPaper;
                Subscribed = true;
            }

            // Nothing more happens here; the order continues when ItemGeneration invokes
            // OnItemGenerated with the finished data list.
            GetComponent<ItemGeneration>().GenerateCustomItem(order as CustomOrder, OrderIndex, GetRandomName());
        }
        else if (order is GenericOrder)
        {
            order.orderNumber = OrderIndex;
            // Adding 1 to targetSize.y lets the upper size itself be chosen.
            OrderData data = new OrderData(order as GenericOrder, null, (int)Random.Range(order.targetSize.x, order.targetSize.y + 1), GetRandomName());
            List<OrderData> data2 = new List<OrderData>();
            data2.Add(GetComponent<ItemGeneration>().GenerateGenericOrder(data));
            SpawnOrderPaper(data2);
        }
    }

    private bool Subscribed;

    [Server]
    public void SpawnOrderPaper(List<OrderData> orderDatas)
    {
        // Detaching first means the next custom order subscribes afresh instead of stacking
        // handlers.
        Subscribed = false;
        GetComponent<ItemGeneration>().OnItemGenerated -= SpawnOrderPaper;

        foreach (var orderData in orderDatas)
        {
            GameObject generatedItem = orderData.referenceItem;

            // Places each order's item at its own spot away from the play area, 5 units apart per
            // order, e.g. order 3 at (15, 50, -500).
            Vector3 HiddenOrder = new Vector3(5 * orderData.baseOrder.orderNumber, 50f, -500f);

            if (generatedItem)
            {
                generatedItem.transform.position = HiddenOrder;
                var lights = FindObjectsOfType<Light>();
                foreach (Light light in lights)
                {
                    if (light.type == LightType.Directional)
                    {
                        // With several directional lights, the rotation from the last one found
                        // wins.
                        generatedItem.transform.localEulerAngles = light.transform.localEulerAngles + new Vector3(-20, 0, 0);
                    }
                }
            }

            var paper = SpawnOrderUI(generatedItem, HiddenOrder + Vector3.up, orderData);

            var station = FindObjectOfType<OrderStation>();
            var customer = Instantiate(station.customerPrefab, station.enterPoint.position, Quaternion.identity);

            NetworkServer.Spawn(customer, null);
            // The customer is owned by the same client connection that owns this OrderManager.
            customer.GetComponent<NetworkIdentity>().AssignClientAuthority(GetComponent<NetworkIdentity>().connectionToClient);

            Customer customer1 = customer.GetComponent<Customer>();
            CmdSetCustomer(customer1.GetComponent<NetworkIdentity>(), paper.GetComponent<NetworkIdentity>(), generatedItem != null ? generatedItem.GetComponent<NetworkIdentity>() : null, orderData);
            // Only the middle component comes from the order; the other two are fixed at 20.
            customer1.orderTimes = new Vector3(20, orderData.baseOrder.GivenTime, 20);

        }

    }

    [Server]
    public GameObject SpawnOrderUI(GameObject itemGameObject, Vector3 position, OrderData orderData)
    {
        var paper = Instantiate(UISpawner.instance.OrderUIPrefab, position, Quaternion.identity);
        // Looking at a point below turns the paper to face downward.
        paper.transform.LookAt(paper.transform.position - Vector3.up * 2f);
        NetworkServer.Spawn(paper);

        CmdSetPaper(paper.GetComponent<NetworkIdentity>(), itemGameObject != null ? itemGameObject.GetComponent<NetworkIdentity>() : null, orderData, orderData.baseOrder.orderNumber);

        return paper;
    }

    [Command]
    void CmdSetPaper(NetworkIdentity paper, NetworkIdentity item, OrderData orderData, int id)
    {
        // One seed goes to every client so Random.InitState gives them identical random sequences
        // during Initialize.
        RpcSetPaper(paper, item, orderData, id, Random.Range(0, int.MaxValue));
    }

    [ClientRpc]
    void RpcSetPaper(NetworkIdentity paper, NetworkIdentity item, OrderData orderData, int id, int seed)
    {
        Random.InitState(seed);
        paper.GetComponent<OrderPaper>().target = (item != null) ? item.gameObject : null;
        paper.GetComponent<OrderPaper>().Id = id;
        paper.GetComponent<OrderPaper>().orderData = orderData;
        paper.GetComponent<Rigidbody>().isKinematic = true;
        paper.GetComponent<OrderPaper>().Initialize();
    }

    [Command]
    void CmdSetCustomer(NetworkIdentity customer, NetworkIdentity paper, NetworkIdentity item, OrderData orderData)
    {
        RpcSetCustomer(customer, paper, item, orderData);
    }

    [ClientRpc]
    void RpcSetCustomer(NetworkIdentity customer, NetworkIdentity paper, NetworkIdentity item, OrderData orderData)
    {
        customer.GetComponent<Customer>().orderPaper = paper.GetComponent<OrderPaper>();
        customer.GetComponent<Customer>().targetItem = (item != null) ? item.GetComponent<Item>() : null;
        customer.GetComponent<Customer>().orderData = orderData;
        customer.GetComponent<Customer>().name = orderData.customerName;

        customer.GetComponent<Customer>().NameText.text = orderData.customerName;

        // The event is raised on the OrderManager held by NetworkCommands.instance, so listeners
        // must subscribe there.
        NetworkCommands.instance.GetComponent<OrderManager>().OnOrderGenerated?.Invoke(customer.GetComponent<Customer>(), orderData);
    }
}
