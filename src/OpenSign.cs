/*
 * Network sign that opens the shop. A server-side interaction flips the sign, starts the game
 * once, removes the hint indicator on every client and shows a popup. Unless an AutoHosting object
 * exists, a hint indicator appears after 10 seconds and stays for 15 seconds. It then reappears 20
 * seconds after each hide until the shop opens.
 */
using AK.Wwise;
using Mirror;
using UnityEngine;

public class OpenSign : NetworkBehaviour, IInteractable
{
    TargetIndicator indicator;
    public GameObject Interact(GameObject caller, GameObject[] parameters = null, int id = 0)
    {
        // Only the server acts, and only while the game has not started, so repeated interactions
        // do nothing.
        if (isServer)
        {
            if (!GameManager.instance.GameStarted)
            {
                GetComponent<NetworkAnimator>().SetTrigger("Flip");
                GameManager.instance.StartGame();

                RpcDestroyIndicator();

                NetworkCommands.instance.ShowNetworkPopup("Shop Opened!", 1);
            }
        }
        return null;
    }

    public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters = null, int id = 0)
    {
        return null;
    }
    private void Start()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);

        if(FindObjectOfType<AutoHosting>() == null)
        {
            Invoke("SpawnIndicator", 10);
        }
    }

    public void SpawnIndicator()
    {
        indicator = FindObjectOfType<UISpawner>().AddTargetIndicator(gameObject, new Vector3(0, 0.5f, 0), new Color(1, 1, 1, 1), "Open the shop when you're ready!");

        Invoke("HideIndicator", 15);
    }

    public void HideIndicator()
    {
        DestroyIndicator(false);
    }

    public void DestroyIndicator(bool permanent)
    {
        if(indicator != null)
        {
            indicator.DestroyIndicator();

            // A temporary hide schedules the next spawn; a permanent one ends the cycle.
            if (!permanent)
            {
                Invoke("SpawnIndicator", 20);
            }
        }

    }

    [ClientRpc]
    public void RpcDestroyIndicator()
    {
        // Cancels any pending SpawnIndicator or HideIndicator so the hint cycle stops for good.
        CancelInvoke();

        DestroyIndicator(true);

    }

    private void Update()
    {

    }

}
