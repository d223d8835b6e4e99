/*
 * Serializable record of one placed order: its order asset, reference item, size and customer
 * name. The constructor files the order into a generic or custom slot by its runtime type.
 */
using UnityEngine;

[System.Serializable]
public class OrderData
{
    public bool keyOrder;
    public Order baseOrder;
    public CustomOrder customOrder;
    public GenericOrder genericOrder;
    public GameObject referenceItem;
    public OrderType orderType;
    public int size;
    public string customerName;

    public OrderData()
    {

    }

    public OrderData(Order order, GameObject referenceItem, int size, string customerName)
    {
        this.referenceItem = referenceItem;
        this.size = size;
        this.customerName = customerName;
        if (order is GenericOrder)
        {
            orderType = OrderType.Generic;
            genericOrder = (GenericOrder)order;
        }
        else if (order is CustomOrder)
        {
            orderType = OrderType.Custom;
            customOrder = (CustomOrder)order;
        }
        // A null or destroyed order leaves baseOrder null and keyOrder false.
        if (order)
        {
            baseOrder = order;
            keyOrder = order.KeyOrder;
        }
    }
}
