/*
 * Pin that mirrors one customer's order: number, name, remaining time and key icon.
 * SubsribeToOrder fills the text and waits for OnOrderTaken, at which point TurnOnOrder shows the
 * "Model" child and stops listening. Update refreshes the time from the stored customer each
 * frame, and UnsubsribeToOrder hides the model and drops the customer.
 */
using UnityEngine;
using TMPro;

public class OrderPin : MonoBehaviour
{
    public TextMeshProUGUI OrderNumber;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Time;
    public GameObject KeyIcon;

    public bool Subsribed = false;

    Customer customerRef;

    public void SubsribeToOrder(Customer customer, OrderData orderData)
    {
        Subsribed = true;
        OrderNumber.text = "Order #" + orderData.baseOrder.orderNumber;
        Name.text = customer.name;
        Time.text = (customer.orderTimes.y + customer.orderTimes.z).ToString();
        Time.color = Color.white;
        KeyIcon.SetActive(orderData.keyOrder);
        customerRef = customer;
        customer.OnOrderTaken += TurnOnOrder;
    }

    public void TurnOnOrder(Customer customer, OrderData orderData)
    {
        customer.OnOrderTaken -= TurnOnOrder;
        transform.Find("Model").gameObject.SetActive(true);
    }


    public void UnsubsribeToOrder(Customer customer, OrderData orderData)
    {
        Subsribed = false;
        customer.OnOrderTaken -= TurnOnOrder;
        transform.Find("Model").gameObject.SetActive(false);
        customer.OnOrderCompleted -= UnsubsribeToOrder;
        customerRef = null;
    }

    void Update()
    {
        if (customerRef)
        {
            // Remaining time is orderTimes.y plus z, truncated. At 20 or less the text turns red
            // and stays red until the next subscribe resets it to white.
            int timeleft = (int)(customerRef.orderTimes.y + customerRef.orderTimes.z);
            Time.text = timeleft.ToString();
            if (timeleft <= 20)
            {
                Time.color = new Color(0.96f, 0.4f, 0.4f, 1);
            }
        }
    }
}
