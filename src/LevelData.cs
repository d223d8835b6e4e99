/*
 * Level settings asset. InitializeOrders builds a schedule from second to orders. Fixed-time
 * specific orders fill up to targetNormalOrders slots. Any remaining slots get normal orders
 * sorted by priority and spaced evenly, then random repeats. Valid key orders are added on top
 * without using a slot. GenerateOrderList flattens a fresh schedule into an array sorted by time.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[CreateAssetMenu(menuName = "Levels/LevelData")]
public class LevelData : ScriptableObject
{
    public int LevelTime = 600;

    public uint targetNormalOrders = 1;
    public uint normalStartTime = 0;
    public float interval;

    /// <summary>
    /// Point thresholds x, y and z for one, two and three stars.
    /// </summary>
    public Vector3 starThresholds = new Vector3(150f, 300f, 450f);

    [SerializeField]
    List<NormalLevelOrder> normalOrders;

    [SerializeField]
    List<SpecificLevelOrder> specificOrders;

    [SerializeField]
    List<KeyLevelOrder> keyOrders;

    public Dictionary<int, List<Order>> InitializeOrders()
    {
        Dictionary<int, List<Order>> orders = new Dictionary<int, List<Order>>();

        // Remaining slot count shared by specific and normal orders.
        uint targetSpecificOrders = targetNormalOrders;
        foreach (SpecificLevelOrder order in specificOrders)
        {
            if (targetSpecificOrders == 0)
            {
                Debug.LogError("No more orders left in the level data to put in any more specific orders");
                break;
            }

            // A skipped specific order does not use up a slot.
            if (order.time > LevelTime)
            {
                Debug.LogError("Specific Order time is invalid for the level time. Will not contain [" + 
                    order.order +"] in this level");
                continue;
            }

            AddOrder(orders, (int)order.time, order.order);
            targetSpecificOrders--;
        }

        if (targetSpecificOrders > 0)
        {
            List<NormalLevelOrder> normalOrders = new List<NormalLevelOrder>(this.normalOrders);
            // Ascending sort, so smaller priority values are scheduled first.
            normalOrders.Sort((NormalLevelOrder order1, NormalLevelOrder order2) =>
            {
                return order1.priority.CompareTo(order2.priority);
            });

            // interval between orders
            float sectionInterval = LevelTime / targetNormalOrders;
            // initial interval before orders are sent
            int time = (int)normalStartTime;
            // This block runs only when slots remain, so targetNormalOrders is nonzero. The
            // interval is integer division, so 600 / 7 gives 85. Orders land at normalStartTime,
            // then plus 85, and so on, clamped to 1 through LevelTime.
            foreach (NormalLevelOrder order in normalOrders)
            {
                if (targetSpecificOrders <= 0)
                    break;
                AddOrder(orders, Mathf.Clamp(time,1,LevelTime), order.order);
                time += (int)sectionInterval;
                targetSpecificOrders--;
            }

            // Random picks fill the leftover slots. Past LevelTime the time wraps to the interval
            // divided by 2 to 3, so 85 gives about 28 to 42. The loop stops early when there are
            // no normal orders.
            while (targetSpecificOrders > 0 && normalOrders.Count > 0)
            {
                NormalLevelOrder order = normalOrders[UnityEngine.Random.Range(0,normalOrders.Count)];
                AddOrder(orders, time, order.order);
                time += (int)sectionInterval;
                if (time >= LevelTime)
                {
                    time = (int) (sectionInterval/(2f + UnityEngine.Random.Range(0f, 1f)));
                }
                targetSpecificOrders--;
            }
        }

        foreach (KeyLevelOrder order in keyOrders)
        {
            // A key order must finish within the level, so time plus GivenTime must not exceed
            // LevelTime. It must also be flagged KeyOrder.
            if (order.time + order.order.GivenTime > LevelTime)
            {
                Debug.LogError("Key Order time is invalid for the level time. Will not contain [" +
                    order.order + "] in this level. key order times must be less than the level time - the given time of the order");
                continue;
            }
            if (!order.order.KeyOrder)
            {
                Debug.LogError("Key Order's order [" +
                order.order + "] must be marked as key order to be added");
                continue;
            }

            AddOrder(orders, (int)order.time, order.order);
        }

        return orders;
    }
    
    /// <summary>
    /// An existing time gets a new list holding the old orders plus this one, so the previous list
    /// object is left unchanged.
    /// </summary>
    public void AddOrder(Dictionary<int, List<Order>> orders, int time, Order order)
    {
        if (orders.ContainsKey(time))
        {
            List<Order> orderList = new List<Order>();
            orderList.AddRange(orders[time]);
            orderList.Add(order);
            orders.Remove(time);
            orders.Add(time, orderList);
        }
        else
        {
            orders.Add(time, new List<Order>() { order });
        }
    }


    public List<NormalLevelOrder> GetNormalOrders()
    {
        return normalOrders;
    }

    public List<SpecificLevelOrder> GetSpecificOrders()
    {
        return specificOrders;
    }

    public List<KeyLevelOrder> GetKeyOrders()
    {
        return keyOrders;
    }

    /// <summary>
    /// Each call runs InitializeOrders again, so random normal picks can differ between calls.
    /// </summary>
    public OrderList[] GenerateOrderList()
    {
        Dictionary<int, List<Order>> orders = InitializeOrders();
        OrderList[] result = new OrderList[orders.Count];
        for (int i = 0; i < orders.Count; i++)
        {
            result[i].Time = orders.ElementAt(i).Key;
            result[i].Orders = orders.ElementAt(i).Value;
        }
        result = result.OrderBy(x => x.Time).ToArray();
        return result;
    }

}

[Serializable]
public class NormalLevelOrder
{
    public Order order;

    [Range(1, 100f)]
    public float priority = 1f;
    
}

[Serializable]
public class SpecificLevelOrder
{
    public Order order;
    public uint time;
}

[Serializable]
public class KeyLevelOrder
{
    public Order order;
    public uint time;
}
