/*
 * Base order asset with timing, a key flag, identity fields and generation limits stored as flag
 * enums, plus helpers that turn a flag value into the matching members of another enum by name.
 * ConvertFlags walks the set flags through EnumTools.GetFlags, drops the Everything and Nothing
 * entries, and parses each remaining name into T. ConvertToValidStrings and GetRandomEnum both
 * build on it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Order : ScriptableObject
{
    public float GivenTime = 60;
    public bool KeyOrder = false;

    [HideInInspector]
    public int orderNumber;
    [HideInInspector]
    public string customerName;

    [Header("Properties")]
    public bool ProcedurallyGenerated;

    [ConditionalVariable("ProcedurallyGenerated", true)]
    public ValidComponents allowedComponents = ValidComponents.Everything;
    [ConditionalVariable("ProcedurallyGenerated", true)]
    public ValidMaterials allowedMaterials = ValidMaterials.Iron;
    [ConditionalVariable("ProcedurallyGenerated", true)]
    public ValidEnchantments allowedEnchantments = ValidEnchantments.None;
    [ConditionalVariable("ProcedurallyGenerated", true)]
    public Vector2 targetSize = new Vector2(3, 4);

    /// <summary>
    /// Writes every field declared in Order onto the target, so a field added to Order must also be
    /// added here to survive copies.
    /// </summary>
    public void CopyBaseVariables(Order order)
    {
        order.ProcedurallyGenerated = this.ProcedurallyGenerated;
        order.allowedComponents = this.allowedComponents;
        order.allowedMaterials = this.allowedMaterials;
        order.allowedEnchantments = this.allowedEnchantments;
        order.targetSize = this.targetSize;
        order.GivenTime = this.GivenTime;
        order.KeyOrder = this.KeyOrder;
        order.orderNumber = this.orderNumber;
        order.customerName = this.customerName;
    }

    public List<ComponentType> ConvertComponents(ValidComponents validTypes)
    {
        return ConvertFlags<ComponentType>(validTypes);
    }
    public List<RefinedMaterialType> ConvertMaterials(ValidMaterials materials)
    {
        return ConvertFlags<RefinedMaterialType>(materials);
    }
    public List<EnchantmentType> ConvertEnchantments(ValidEnchantments validEnchantments)
    {
        return ConvertFlags<EnchantmentType>(validEnchantments);
    }
    public string[] ConvertToValidStrings<T>(System.Enum validTypes)
    {
        List<T> flags = ConvertFlags<T>(validTypes);
        string[] strings = new string[flags.Count];
        for (int i = 0; i < flags.Count; i++)
        {
            strings[i] = flags[i].ToString();
        }
        return strings;
    }
    List<T> ConvertFlags<T>(System.Enum validTypes)
    {
        List<T> flags = new List<T>();
        // GetFlags yields each defined value whose bits are all set in validTypes, which can
        // include named combinations, so two names are skipped.
        foreach (System.Enum flag in validTypes.GetFlags())
        {
            if (flag.ToString() == "Everything" || flag.ToString() == "Nothing")
                continue;
            // Each kept name must also exist in T, or Enum.Parse throws.
            flags.Add(ConvertMaterial<T>(flag.ToString()));
        }
        return flags;
    }
    T ConvertMaterial<T>(string material)
    {
        return (T)System.Enum.Parse(typeof(T), material);
    }
    public T GetRandomEnum<T>(System.Enum validTypes)
    {
        List<T> array = ConvertFlags<T>(validTypes);

        // Random.Range excludes its int maximum, so with two allowed values the index is 0 or 1.
        // An empty list makes it return 0, and the indexing then throws.
        return array[Random.Range(0, array.Count)];
    }
}

public static class EnumTools
    {
        public static IEnumerable<System.Enum> GetFlags(this System.Enum e)
         {
            return System.Enum.GetValues(e.GetType()).Cast<System.Enum>().Where(e.HasFlag);
        }
    }
