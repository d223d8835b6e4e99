/*
 * Moves a model around a loop of target points, pausing at each one, and carries riders through a
 * child TransportCollider. Start schedules UpdateLift every fixed timestep, and each tick steps
 * the model toward currentTarget. The tick's displacement goes to the collider, which moves riders
 * by the same amount. On arrival the authority client broadcasts the model's position, and
 * UpdatePath, run after waitTime, advances to the next point.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class Lift : TransportBehavior
{

    public Transform model;
    public List<Transform> targetPoints;
    public Vector3 currentTarget;
    public float speed = 5;
    public float waitTime = 1;

    int index;

    bool waiting;

    public override void Start()
    {
        base.Start();
        index = 0;
        // targetPoints must hold at least one point, or this throws.
        currentTarget = targetPoints[index].position;

        GetComponentInChildren<TransportCollider>().OnObjectEnter += UpdatePlayerVelocity;
        GetComponentInChildren<TransportCollider>().OnObjectExit += RemovePlayerVelocity;
        InvokeRepeating("UpdateLift", 0, Time.fixedDeltaTime);
    }

    private void UpdateLift()
    {
        // An exact zero test works because MoveTowards lands on the target once the remaining
        // distance fits within one step.
        if (Vector3.Distance(model.transform.position, currentTarget) != 0)
        {
            Vector3 dist = model.transform.position;
            model.transform.position = Vector3.MoveTowards(model.transform.position, currentTarget, speed * Time.fixedDeltaTime);
            GetComponentInChildren<TransportCollider>().UpdateCollider(model.transform.position - dist);
        }
        else
        {
            if (!waiting)
            {
                if (hasAuthority)
                {
                    CmdSyncModel(model.transform.position); 
                }
                Invoke("UpdatePath", waitTime);
                // Keeps later ticks at the target from scheduling more UpdatePath calls.
                waiting = true;
            }
        }
    }

    public void UpdatePlayerVelocity(GameObject g)
    {
        if(g.GetComponent<PlayerMovement>())
        {
            // With speed 5 this sets -10.
            g.GetComponent<PlayerMovement>().baseVerticalVelocity = -(speed * 2);
            g.GetComponent<PlayerControl>().OnDeath += HandlePlayerDeath;
        }
    }

    public void RemovePlayerVelocity(GameObject g)
    {

        if (g.GetComponent<PlayerMovement>())
        {
            g.GetComponent<PlayerControl>().OnDeath -= HandlePlayerDeath;
            g.GetComponent<PlayerMovement>()._verticalVelocity = Mathf.Clamp(g.GetComponent<PlayerMovement>()._verticalVelocity, -2, 99);
            g.GetComponent<PlayerMovement>().baseVerticalVelocity = -2;
        }
    }

    public void HandlePlayerDeath(PlayerControl pc)
    {
        RemovePlayerVelocity(pc.gameObject);
    }

    #region Sync

    [Command]
    public void CmdSyncModel(Vector3 position)
    {
        RpcSyncModel(position);
    }


    [ClientRpc]
    public void RpcSyncModel(Vector3 position)
    {
        model.transform.position = position;
    }

    #endregion Sync

    public void UpdatePath()
    {
        index++;
        // With three points, index goes 0, 1, 2 and then back to 0.
        if(index >= targetPoints.Count)
        {
            index = 0;
        }

        currentTarget = targetPoints[index].position;
        waiting = false;
    }
}
