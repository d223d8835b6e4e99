/*
 * Crafting station that accepts only objects carrying a Leather component and crafts a Handle or
 * Extension component from them, logging the argument's name after each craft.
 */
using UnityEngine;

public class WorkCraftingStation : CraftingStation
{
	public override void InitializeCraftingStation()
	{
		base.InitializeCraftingStation();
		incorrectInputText = "Requires leather";
	}

	public override bool VerifyRefinedMaterial(GameObject material)
	{
		return material.GetComponent<Leather>() != null;
	}

	public void CraftHandle()
	{
		CraftItemComponent(ComponentType.Handle);
		Debug.Log("Crafted Handle: " + Argument.name);
	}

	public void CraftExtension()
	{
		CraftItemComponent(ComponentType.Extension);
		Debug.Log("Crafted Extension: " + Argument.name);
	}
}
