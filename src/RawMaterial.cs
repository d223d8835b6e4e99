using UnityEngine;

public class RawMaterial : Material
{
    public RawMaterialType materialType;
    public void SetMaterialType(string name)
    {
        RawMaterialType enumVar = (RawMaterialType)System.Enum.Parse(typeof(RawMaterialType), name);
        this.materialType = enumVar;
    }

    public void InitializeRawMaterial()
    {
        InteractableOutline.Interactable.InitializeHighlight(this.gameObject);
    }
}
