/*
 * A crafting station that accepts only objects carrying an Ingot component, shows "Requires metal
 * ingot" otherwise, and offers blade, dagger and axe recipes that each craft the matching
 * component type and log Argument's name.
 */
using UnityEngine;

public class SharpeningCraftingStation : CraftingStation
{
    public override void InitializeCraftingStation()
    {
        base.InitializeCraftingStation();
        incorrectInputText = "Requires metal ingot";
    }
    public override bool VerifyRefinedMaterial(GameObject material)
    {
        return material.GetComponent<Ingot>();
    }

    public void CraftBlade() { CraftItemComponent(ComponentType.Sword); Debug.Log("Crafted Blade: " + Argument.name); }
    public void CraftDagger() { CraftItemComponent(ComponentType.Dagger); Debug.Log("Crafted Dagger: " + Argument.name); }
    public void CraftAxe() { CraftItemComponent(ComponentType.Axe); Debug.Log("Crafted Axe: " + Argument.name); }
}
