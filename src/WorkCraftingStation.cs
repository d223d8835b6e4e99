using UnityEngine;

public class WorkCraftingStation : CraftingStation
{
	public override void InitializeCraftingStation()
	{
		base.InitializeCraftingStation();
		this.incorrectInputText = "Requires leather";
	}

	public override bool VerifyRefinedMaterial(GameObject material)
	{
		return material.GetComponent<Leather>() != null;
	}

	public void CraftHandle()
	{
		base.CraftItemComponent(ComponentType.Handle);
		Debug.Log("Crafted Handle: " + this.Argument.name);
	}

	public void CraftExtension()
	{
		base.CraftItemComponent(ComponentType.Extension);
		Debug.Log("Crafted Extension: " + this.Argument.name);
	}
}
