/*
 * Serializable pairing of an int Time with a list of Order values.
 */
using System.Collections.Generic;

[System.Serializable]
public struct OrderList
{
    public int Time;
    public List<Order> Orders;
}
