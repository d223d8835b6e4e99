// =======================================================
// CraftingStationTab.cs
//
// This file holds the logic for how a crafting station will
// successfully swap its tabs given the user's interaction with
// each tab.
// =======================================================
using UnityEngine;
using Mirror;

public class CraftingStationTab : SubInteractable, IInteractable
{
    public TriggeredAction SetAction;
    public SpriteRenderer Icon;

    [HideInInspector]
    public int index;

    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
    {
        GetComponentInParent<CraftingStation>().RpcChangeAction(index);
        return null;
    }

    public GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0)
    {
        return null;
    }

    void Start()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
        Icon.sprite = SetAction.image;
        Icon.color = SetAction.Color;
    }
 
    void Update()
    {
        
    }
}
