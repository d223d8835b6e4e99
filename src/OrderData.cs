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
            this.orderType = OrderType.Generic;
            this.genericOrder = (GenericOrder)(object)order;
        }
        else if (order is CustomOrder)
        {
            this.orderType = OrderType.Custom;
            this.customOrder = (CustomOrder)(object)order;
        }
        if (order)
        {
            this.baseOrder = order;
            this.keyOrder = order.KeyOrder;
        }
    }
}
