using UnityEngine;

// this is subclassed order type with a reference prefab

[System.Serializable]
[CreateAssetMenu(menuName = "Orders/CustomOrder")]
public class CustomOrder : Order
{
    // this is field exclusive to thi order type
    [ConditionalVariable("ProcedurallyGenerated", false)]
    public GameObject referencePrefab;
    
    public CustomOrder CopyCustomOrder()
    {
        CustomOrder customOrder = CreateInstance<CustomOrder>();
        CopyBaseVariables(customOrder);
        customOrder.referencePrefab = referencePrefab;
        return customOrder;
    }
}
