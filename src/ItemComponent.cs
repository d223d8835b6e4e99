/*
 * Describes one part of a crafted item: its type, material and enchantment, the ConnectionSlot
 * children that join it to other parts, and text codes built from these. Awake numbers the slots
 * and finds the down slot before it builds the codes. Item reads CompleteCode, the slot queries
 * and DownConnection while assembling and joining parts. While the parent item moves, Update
 * stretches this part's solid colliders. SetEnchantment changes shader colours, the effect and the
 * outline, then rebuilds the codes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemComponent : MonoBehaviour
{
    public ComponentType componentType;
    public RefinedMaterialType materialType;
    public EnchantmentType enchantmentType;
    public ConnectionSlot[] ConnectionSlots;
    public int ComponentID;

    public string ComponentCode;
    public string MaterialCode;
    public string ConnectionCode;
    public string EnchantmentCode;
    public string CompleteCode;

    private Vector3 originScale;

    private ConnectionSlot downConnection;
    [HideInInspector]
    public ConnectionSlot DownConnection {
        get
        {
            if (downConnection == null)
            {
                return InitializeSlots();
            }
            return downConnection;
        }
        set
        {
            downConnection = value;
        }
    }

    private GameObject enchantmentVFX;

    [HideInInspector]
    public HashSet<GameObject> colliders;

    void Awake()
    {
        InitializeSlots();
        InitializeCodes();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Only non-trigger colliders are stretched. The base scale comes from the child named
        // Collider (the last one if there are several) and is used for every collider in the set.
        colliders = new HashSet<GameObject>();
        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            if (!col.isTrigger)
            {
                colliders.Add(col.gameObject);
            }
            if(col.name == "Collider")
            {
                originScale = col.gameObject.transform.localScale;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        //This section in Update makes the original collider for a component
        //stretch and shrink depending on velocity - clamped if non-Item (such as in CraftingTutorial) or
        //just held - clamped between 1 and (1 to 3). This ensures we don't break things in places not meant for it.
        if (GetComponentInParent<Item>() != null && !GetComponentInParent<Item>().GenerationItem)
        {
            foreach(GameObject col in colliders)
            {
                // Scale follows speed clamped to 1..3, or stays at 1 after a collision. Speed 0.5
                // gives 1, 2 gives 2 and 5 gives 3.
                float scaleValue = Mathf.Clamp(GetComponentInParent<Rigidbody>().velocity.magnitude, 1, GetComponentInParent<Item>().Collided ? 1 : 3);
                col.transform.localScale = new Vector3(originScale.x * scaleValue, originScale.y * scaleValue, originScale.z * scaleValue);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        
    }

    public void InitializeCodes()
    {
        ComponentCode = System.Enum.GetName(typeof(ComponentType), componentType);
        
        MaterialCode = System.Enum.GetName(typeof(RefinedMaterialType), materialType);

        EnchantmentCode = System.Enum.GetName(typeof(EnchantmentType), enchantmentType);

        InitializeConnectionCode();

        // The parts are joined with dashes as component-material-enchantment, and Item builds its
        // ItemCode from this.
        CompleteCode = ComponentCode + "-" + MaterialCode + "-" + EnchantmentCode;
    }

    /// <summary>
    /// Slots are numbered from 1 in hierarchy order. If several are Down slots, the last one is
    /// kept.
    /// </summary>
    public ConnectionSlot InitializeSlots()
    {
        int slotID = 1;
        foreach(ConnectionSlot slot in GetComponentsInChildren<ConnectionSlot>())
        {
            slot.SlotID = slotID++;
            if (slot.connectionType == ConnectionSlot.ConnectionType.Down)
            {
                downConnection = slot;
            }
        }

        return downConnection;
    }

    public ConnectionSlot GetConnectionSlot(int ID)
    {
        foreach (ConnectionSlot slot in GetComponentsInChildren<ConnectionSlot>())
        {
            if (slot.SlotID == ID)
            {
                return slot;
            }
        }
        return null;
    }

    public void InitializeConnectionCode()
    {
        ConnectionCode = "";

        foreach(ConnectionSlot slot in GetComponentsInChildren<ConnectionSlot>())
        {
            // Each slot adds its type name, then the connected part's material and component codes
            // (or "Null" twice when unconnected), then a dash. An unconnected Down slot gives
            // "DownNullNull-". The connected part's codes must already be set.
            ConnectionCode += System.Enum.GetName(typeof(ConnectionSlot.ConnectionType), slot.connectionType) + (slot.connection ? slot.connection.itemComponent.MaterialCode : "Null") + (slot.connection ? slot.connection.itemComponent.ComponentCode : "Null") + "-";
        }
        // Drops the last dash, which expects at least one slot to have been found.
        ConnectionCode = ConnectionCode.Remove(ConnectionCode.Length - 1);
    }

    public ConnectionSlot GetConnectionSlot(ConnectionSlot.ConnectionType connectionType)
    {
        foreach (ConnectionSlot slot in GetComponentsInChildren<ConnectionSlot>())
        {
            if (slot.connectionType == connectionType)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts slots that are not Open and returns that slot only when exactly one is closed. A part
    /// joined on two sides returns null.
    /// </summary>
    public ConnectionSlot IsEdgeComponent()
    {
        int openSlots = 0;
        ConnectionSlot edgeSlot = null;
        foreach(ConnectionSlot connection in GetComponentsInChildren<ConnectionSlot>())
        {
            if (!connection.Open)
            {
                openSlots++;
                edgeSlot = connection;
            }
        }
        if (openSlots == 1)
        {
            return edgeSlot;
        }
        return null;
    }

    public List<ConnectionSlot> GetOpenSlots()
    {
        List<ConnectionSlot> openSlots = new List<ConnectionSlot>();
        foreach(ConnectionSlot slot in GetComponentsInChildren<ConnectionSlot>())
        {
            if (slot.Open)
            {
                openSlots.Add(slot);
            }
        }
        return openSlots;
    }

    /// <summary>
    /// Returns the first slot whose connection leads to itemc, or null when none does.
    /// </summary>
    public ConnectionSlot ConnectsTo(ItemComponent itemc)
    {
        foreach(ConnectionSlot slot in GetComponentsInChildren<ConnectionSlot>())
        {
            if(slot.connection!=null && slot.connection.itemComponent == itemc)
            {
                return slot;
            }
        }
        return null;
    }

    public void SetEnchantment(EnchantmentType enchantment)
    {
        enchantmentType = enchantment;
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            // r.materials gives this renderer its own material copies, so only this part changes.
            // Only the two item shaders are edited.
            foreach (UnityEngine.Material mat in r.materials)
            {
                if (mat.shader.name == "Shader Graphs/ItemShader" || mat.shader.name == "Shader Graphs/PreviewItemShader")
                {
                    Color highlightColor = mat.GetColor("_HighlightColor");
                    Color emission = mat.GetColor("_Emission");
                    float effectSpeed = 0.3f;
                    // Enchantments other than Fire, Ice and None keep the material's current
                    // colours and get an effect speed of 0.3.
                    switch (enchantment)
                    {
                        case EnchantmentType.Fire:
                            highlightColor = new Color(0.7764706f, 0.07058824f, 0) * 3f;
                            emission = new Color(0.1490196f, 0, 0);
                            effectSpeed = 0.1f;
                            break;
                        case EnchantmentType.Ice:
                            highlightColor = new Color(0, 0.07058824f, 0.7764706f) * 3f;
                            emission = new Color(0, 0, 0.1490196f);
                            effectSpeed = 0.03f;
                            break;
                        case EnchantmentType.None:
                            highlightColor = new Color(0, 0, 0);
                            emission = new Color(0, 0, 0);
                            effectSpeed = 0f;
                            break;

                    }
                    mat.SetColor("_HighlightColor", highlightColor);
                    mat.SetColor("_Emission", emission);
                    mat.SetFloat("_EffectSpeed", effectSpeed);
                }
            }
        }

        // For a real enchantment, the previous effect is destroyed before a new one is spawned.
        // The new one is sized by the mesh under the Model child and given a random seed. On
        // non-generation items the outline is removed and added again.
        if (enchantmentType != EnchantmentType.None)
        {
            if (enchantmentVFX != null)
            {
                Object.DestroyImmediate(enchantmentVFX);
            }
            enchantmentVFX = VFXManager.instance.SpawnVFX(enchantment.ToString()+" Enchantment", transform.position, Quaternion.identity, transform.Find("Model").GetComponentInChildren<MeshFilter>().transform.localScale, transform, 0, (uint)Random.Range(0, int.MaxValue));
            if (GetComponentInParent<Item>() != null && !GetComponentInParent<Item>().GenerationItem)
            {
                if(GetComponentInChildren<Outline>()!=null)
                {
                    Object.DestroyImmediate(GetComponentInChildren<Outline>());
                }
                GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<Outline>();
            }
        }

        // Refreshes EnchantmentCode and CompleteCode to match the new enchantment.
        InitializeCodes();
    }

    //Utilities
    void OnDrawGizmos()
    {
    }
}
