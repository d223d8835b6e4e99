/*
 * A bench variant that accepts only single-component items instead of refined materials. It offers
 * fire and ice enchantments on top of CraftingStation's placement flow.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EnchantingStation : CraftingStation
{
    public override void InitializeCraftingStation()
    {
        base.InitializeCraftingStation();
        incorrectInputText = "Requires only 1 component";
    }

    public override bool VerifyRefinedMaterial(GameObject material)
    {
        // Sets incorrectInputText to the reason for rejection before returning, so the warning in
        // Interact names it.
        if (!material.GetComponent<Item>())
            incorrectInputText = "Requires a item component";
        else if (material.GetComponent<Item>() && material.GetComponent<Item>().Components.Count > 1)
            incorrectInputText = "Requires only 1 component";
        return material.GetComponent<Item>() && !(material.GetComponent<Item>().Components.Count > 1);
    }

    public void EnchantFire()
    {
        EnchantItemComponent(EnchantmentType.Fire);
        Debug.Log("Enchanted Fire: " + Argument.name);
    }

    public void EnchantIce()
    {
        EnchantItemComponent(EnchantmentType.Ice);
        Debug.Log("Enchanted Ice: " + Argument.name);
    }
}
