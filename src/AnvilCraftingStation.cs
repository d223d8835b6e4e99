/*
 * Anvil crafting station that accepts only objects carrying an Ingot component. It offers three
 * actions, each crafting one component type and logging the name of Argument.
 */
using UnityEngine;

public class AnvilCraftingStation : CraftingStation
{
    public override void InitializeCraftingStation()
    {
        base.InitializeCraftingStation();
        incorrectInputText = "Requires metal ingot";
    }

    public override bool VerifyRefinedMaterial(GameObject material)
    {
        // Unity's implicit bool conversion of a component makes this false when no Ingot is
        // attached.
        return material.GetComponent<Ingot>();
    }

    public void CraftHammer()
    {
        CraftItemComponent(ComponentType.Hammer);
        Debug.Log("Crafted Hammer: " + Argument.name);
    }

    public void CraftMace()
    {
        CraftItemComponent(ComponentType.MaceHead);
        Debug.Log("Crafted Mace: " + Argument.name);
    }

    public void CraftHandGuard()
    {
        CraftItemComponent(ComponentType.HandGuard);
        Debug.Log("Crafted HandGuard: " + Argument.name);
    }
}
