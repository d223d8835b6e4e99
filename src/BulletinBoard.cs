using UnityEngine;

//bulletin board is the object for the customer order board imitating a lot of order UI inscenebut on board

public class BulletinBoard : MonoBehaviour
{
    //list of pins per board
    public System.Collections.Generic.List<OrderPin> Pins;
    
    private OrderManager orderManager;
    public System.Collections.Generic.List<Customer> subsribedCustomers;
    //Start Initialize this board

    private void Start()
    {
        Invoke(nameof(InitializeBulletinBoard), Time.deltaTime * 2);
        foreach (OrderPin pin in Pins)
        {
            // but for now get ride of all pins on board
            pin.transform.Find("Model").gameObject.SetActive(false);
        }
    }

    // this is what is needed to activate board in game
    public void InitializeBulletinBoard()
    {
        subsribedCustomers = new System.Collections.Generic.List<Customer>();
        orderManager = NetworkCommands.instance.GetComponent<OrderManager>();
        orderManager.OnOrderGenerated += UpdateBoard; // new order was added to board - it is then displayed
    }

    public void UpdateBoard(Customer customer, OrderData orderData)
    {
        if (orderData!=null)
        {
            foreach (OrderPin pin in Pins)
            {
                if (!pin.Subsribed)
                {
                    // this parameters are config for pins and model choosing - unsubsribe order is condition after order
                    // is completed to do specify logic about order after it is completed
                    pin.SubsribeToOrder(customer, orderData);
                    subsribedCustomers.Add(customer);
                    customer.OnOrderCompleted += pin.UnsubsribeToOrder;
                    return;
                }
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnDestroy()
    {
        // unsubsribe before destroing object
        if (orderManager)
        {
            orderManager.OnOrderGenerated -= UpdateBoard;
        }
    }
}
