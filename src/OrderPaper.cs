/*
 * Paper item that displays one order. Initialize takes the order type from orderData and either
 * renders the target item into a new render texture through a spawned camera, or writes one text
 * line per generic requirement into a container. It then sets the order number, customer name, key
 * icon and highlight. OnDestroy frees the texture made here, and AddSpaces and AddS format enum
 * names and plural endings.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OrderPaper : CraftingItem
{
    public OrderType orderType;
    [HideInInspector]
    public GameObject target;
    [HideInInspector]
    public RenderTexture renderTexture;
    public GameObject cameraPrefab;
    [HideInInspector]
    public Camera itemCamera;

    public TextMeshProUGUI orderText;
    public TextMeshProUGUI orderTypeText;
    public TextMeshProUGUI orderTimeText;

    public GameObject customOrderImage;

    //generic Order hooks
    public Transform genericOrderContainer;
    public GameObject TextElementPrefab;

    [HideInInspector]
    public OrderData orderData;
    [HideInInspector]
    public int Id;

    public GameObject KeyOrderIcon;

    void OnDestroy()
    {
        // Each paper creates its own render texture in Initialize, so the texture is destroyed
        // along with the paper.
        if (renderTexture) Destroy(renderTexture);
    }

    public void Initialize()
    {
        if(orderData != null)
        {
            orderType = orderData.orderType;
        }

        switch (orderType)
        {
            case OrderType.Custom:
                customOrderImage.SetActive(true);
                renderTexture = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);
                renderTexture.Create();
                renderTexture.name = "TempRenderTexture";
                GetComponentInChildren<RawImage>().texture = renderTexture;

                GameObject cam = Instantiate(cameraPrefab, transform);
                itemCamera = cam.GetComponent<Camera>();
                itemCamera.targetTexture = renderTexture;

                if (target)
                {
                    Item itemTarget = target.GetComponent<Item>();
                    // Recenters the bounds at the item's current position plus its midpoint before
                    // they are measured.
                    itemTarget.bounds.center = itemTarget.transform.position + itemTarget.midpoint;
                    float boundsScale = 1;
                    Vector3 boundsSize = itemTarget.bounds.size;
                    float boundsLength = Mathf.Max(boundsSize.x, boundsSize.y, boundsSize.z);
                    //Adjust so that the item fits within the boundary
                    float camDistanceForVerticalBounds = (2 * Mathf.Tan(0.5f * Mathf.Deg2Rad * (itemCamera.fieldOfView)));
                    // Gives the distance at which the longest side spans the vertical view, plus
                    // half that side. With a 60-degree field of view, 2 tan 30° ≈ 1.155, so a
                    // 1-unit item puts the camera about 0.87 + 0.5 ≈ 1.37 away.
                    float camDistance = boundsScale * boundsLength / camDistanceForVerticalBounds;
                    camDistance += 0.5f * boundsLength;
                    //Adjust the camera to look at the object
                    itemCamera.transform.position = target.transform.position - camDistance * target.transform.forward;
                    // The camera sits on the target's -forward side, and LookAt with the target's
                    // up keeps the image upright relative to the item.
                    itemCamera.transform.LookAt(target.transform, target.transform.up);

                    //Adjust the camera so that it is centered on the object
                    itemCamera.transform.parent = itemTarget.transform;
                    // Each ratio is the smaller side over the larger and applies only to the
                    // shorter axis: size (1, 2) gives xScale 0.5 and yScale 1.
                    float xScale = boundsSize.x < boundsSize.y ? boundsSize.x / boundsSize.y : 1;
                    float yScale = boundsSize.y < boundsSize.x ? boundsSize.y / boundsSize.x : 1;
                    Vector3 offset = new Vector3((itemTarget.bounds.center.x - itemTarget.transform.position.x) * xScale,
                        (itemTarget.bounds.center.y - itemTarget.transform.position.y) * yScale, 0);

                    // The offset, computed from world x and y, is added to the local position
                    // under the item.
                    itemCamera.transform.localPosition += offset;
                }
                break;
            case OrderType.Generic:
                genericOrderContainer.gameObject.SetActive(true);
                GenericOrder e = orderData.genericOrder;

                GameObject itemText = Instantiate(TextElementPrefab, genericOrderContainer);
                TextMeshProUGUI itemTextText = itemText.GetComponent<TextMeshProUGUI>();
                // The first line gives the overall size, and one line per requirement follows.
                itemTextText.text = "- At least " + e.requirements.size + " components";
                foreach (GenericRequirements.GenericRequirement requirement in e.requirements.componentRequirements)
                {
                    GameObject g = Instantiate(TextElementPrefab, genericOrderContainer);
                    TextMeshProUGUI t = g.GetComponent<TextMeshProUGUI>();
                    string displayText = "- ";

                    //add amount
                    displayText += requirement.amount + " ";
                    // For amount 2, material Iron, component Sword and no enchantment, the line
                    // builds as "- 2 ", "Iron ", "Sword", "s", giving "- 2 Iron Swords".
                    if (requirement.MaterialSpecific)
                    {
                        //add material type
                        displayText += AddSpaces(requirement.materialtype.ToString()) + " ";
                    }
                    // An enchantment set to None is left out even when EnchantmentSpecific is on.
                    if (requirement.EnchantmentSpecific && requirement.enchantmentType != EnchantmentType.None)
                    {
                        //add enchantment type
                        displayText += requirement.enchantmentType.ToString() + " ";
                    }
                    if (requirement.ComponentSpecific)
                    {
                        //add component type
                        displayText += AddSpaces(requirement.componentType.ToString()) + AddS(requirement.amount);
                    }
                    else
                    {
                        //add component
                        displayText += "Component" + AddS(requirement.amount);
                    }

                    displayText = displayText.TrimEnd();
                    t.text = displayText;
                }
                // Forces a layout pass so textBounds below reflect the text just assigned.
                Canvas.ForceUpdateCanvases();

                foreach (Transform textElement in genericOrderContainer)
                {
                    TextMeshProUGUI t = textElement.GetComponent<TextMeshProUGUI>();
                    float padding = 0.15f;
                    // Covers every child, the size line included: each height becomes the text's
                    // height plus 0.15.
                    t.rectTransform.sizeDelta = new Vector2(t.rectTransform.sizeDelta.x, t.textBounds.size.y + padding);
                    // Int arguments pick the int overload, whose maximum is exclusive, so the tilt
                    // is -2, -1, 0 or 1 degrees.
                    t.rectTransform.localEulerAngles = new Vector3(0, 0, Random.Range(-2, 2));
                }
                break;
        }
        orderText.text = "ORDER #" + Id.ToString();
        orderTypeText.text = orderData.customerName;
        KeyOrderIcon.SetActive(orderData.keyOrder);
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }
    public string AddSpaces(string line)
    {
        // Inserts a space before each capital after the first character, so "TwoWords" becomes
        // "Two Words"; an empty string throws here.
        string newLine = line[0].ToString();
        for (int i = 1; i < line.Length; i++)
        {
           
            if (char.IsUpper(line[i]))
            {
                newLine += " ";
            }
            newLine += line[i];
        }
        return newLine;
    }

    public string AddS(int amount)
    {
        // Only amounts above one get the plural s.
        if (amount <= 1)
            return "";
        return "s";
    }
    void LateUpdate()
    {

    }
}
