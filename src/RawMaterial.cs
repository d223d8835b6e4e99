/*
 * Raw material that can set its type by name and register its outline highlight.
 */
using UnityEngine;

public class RawMaterial : Material
{
    public RawMaterialType materialType;
    public void SetMaterialType(string name)
    {
        // An unknown name makes Enum.Parse throw.
        materialType = (RawMaterialType)System.Enum.Parse(typeof(RawMaterialType), name);
    }

    public void InitializeRawMaterial()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }
}
