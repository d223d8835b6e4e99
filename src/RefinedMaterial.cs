using UnityEngine;

public class RefinedMaterial : Material
{
    public RefinedMaterialType materialType;

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Sets the material type from its name
    /// </summary>
    /// <param name="name">the refined material type to spawn in</param>
    public void SetMaterialType(string name)
    {
        materialType = (RefinedMaterialType)System.Enum.Parse(typeof(RefinedMaterialType), name);
    }

    public void InitializeRefinedMaterial()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
    }
}
