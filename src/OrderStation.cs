/*
 * Server-side station that finds the server's OrderManager at start and counts time each frame,
 * returning to zero once the level interval is reached.
 */
using UnityEngine;
using Mirror;
using TMPro;
using UnityEngine.UI;

public class OrderStation : NetworkBehaviour
{
    public float currentTimer = 0;
    public OrderManager manager;
    public GameObject customerPrefab;

    public Transform enterPoint;
    public Transform waitPoint;
    public Transform pickupPoint;
    public Transform exitPoint;

    private void Start()
    {
        if (!isServer)
            return;

        // Takes the first manager whose isServer is true; if there is none, manager keeps its
        // assigned value.
        OrderManager[] orderManagers = FindObjectsOfType<OrderManager>();
        foreach (OrderManager o in orderManagers)
        {
            if (o.isServer)
            {
                this.manager = o;
                return;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        if(isServer)
        {
            currentTimer += Time.deltaTime;
            if(currentTimer >= GameManager.instance.levelData.interval)

            {
                // Any overshoot past the interval is dropped.
                currentTimer = 0;
            }
        }
    }
}
