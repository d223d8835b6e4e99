/*
 * A trigger zone that kills the local player if they stay inside it for killTime seconds; leaving
 * the zone cancels the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class KillBox : MonoBehaviour
{
    public float killTime = 5f;
    public string deathString = "Oh no...";

    private PlayerControl playerRef;

    private void Update()
    {

    }

    public IEnumerator KillTimer(float time)
    {
        yield return new WaitForSeconds(killTime);

        playerRef.Die(deathString);
    }

    private void OnTriggerEnter(Collider collider)
    {
        PlayerControl player = collider.GetComponentInParent<PlayerControl>();

        if(player && player.isLocalPlayer)
        {
            playerRef = player;
            // The countdown only starts for this client's own player, so each client times the
            // death of its own player.
            StartCoroutine(KillTimer(killTime));
        }
    }
    private void OnTriggerExit(Collider collider)
    {
        if (collider.GetComponentInParent<PlayerControl>() == playerRef)
        {
            playerRef = null;
            // Stops every coroutine on this component, which cancels the pending Die call.
            StopAllCoroutines();
        }
    }
}
