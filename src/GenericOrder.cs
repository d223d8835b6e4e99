/*
 * Order asset whose requirements are either generated from size ranges or listed by hand, with
 * deep-copy helpers for the order and its requirement list. CopyGenericOrder builds a new
 * instance, copies the Order base fields through CopyBaseVariables, then copies its own fields. It
 * then rebuilds the requirement list so the copy shares no GenericRequirement objects with the
 * source.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Orders/GenericOrder")]
[System.Serializable]
public class GenericOrder : Order
{
    // Goal number of requirements, to be created
    [ConditionalVariable("ProcedurallyGenerated", true)]
    [Tooltip("The number of requirements the order will try to have")]
    public Vector2 TargetRequirements = new Vector2(2, 4);

    // Size of each required component
    [ConditionalVariable("ProcedurallyGenerated", true)]
    [Tooltip("Whether a requirement has a specific range")]
    public bool AutoRequirementSize = true;

    /// <summary>
    /// This field is tied to AutoRequirementSize being false, while the two fields above are tied
    /// to ProcedurallyGenerated being true.
    /// </summary>
    [ConditionalVariable("AutoRequirementSize", false)]
    [Tooltip("The amount of a single a requirement will try to have")]
    public Vector2 TargetRequirementSize = new Vector2(1, 3);
    [ConditionalVariable("ProcedurallyGenerated", false)]
    public GenericRequirements requirements = new GenericRequirements();

    public GenericOrder CopyGenericOrder()
    {
        // CreateInstance gives a fresh asset with default values, so any field not copied below
        // keeps its default in the copy.
        GenericOrder copy = CreateInstance<GenericOrder>();
        CopyBaseVariables(copy);
        copy.TargetRequirements = this.TargetRequirements;
        copy.TargetRequirementSize = this.TargetRequirementSize;
        copy.AutoRequirementSize = this.AutoRequirementSize;
        // The copy's empty list only hosts the call; the returned object replaces it, so later
        // edits to either list stay separate.
        copy.requirements = copy.requirements.CopyGenericRequirements(this.requirements);
        return copy;
    }
}

[System.Serializable]
public class GenericRequirements
{
    public int size;
    public List<GenericRequirement> componentRequirements = new List<GenericRequirement>();

    /// <summary>
    /// Reads only baseRequirements and never this instance's own contents.
    /// </summary>
    public GenericRequirements CopyGenericRequirements(GenericRequirements baseRequirements)
    {
        GenericRequirements copy = new GenericRequirements();
        copy.size = baseRequirements.size;
        foreach (GenericRequirement r in baseRequirements.componentRequirements)
        {
            copy.componentRequirements.Add(r.CopyRequirement());
        }
        return copy;
    }

    [System.Serializable]
    public class GenericRequirement
    {
        /// <summary>
        /// Range only bounds the inspector slider; code can still store other values.
        /// </summary>
        [Range(1, 10)]
        public int amount = 1;
        public bool MaterialSpecific = true;
        [ConditionalVariable("MaterialSpecific", true)]
        public RefinedMaterialType materialtype = RefinedMaterialType.Iron;

        public bool ComponentSpecific;
        [ConditionalVariable("ComponentSpecific", true)]
        public ComponentType componentType = ComponentType.Sword;
        public bool EnchantmentSpecific;
         [ConditionalVariable("EnchantmentSpecific", true)]
        public EnchantmentType enchantmentType;

        /// <summary>
        /// Every field is a bool, int or enum, so a member-wise copy is a full copy.
        /// </summary>
        public GenericRequirement CopyRequirement() {
            return new GenericRequirement()
            {
                amount = amount,
                MaterialSpecific = MaterialSpecific,
                materialtype = materialtype,
                ComponentSpecific = ComponentSpecific,
                componentType = componentType,
                EnchantmentSpecific = EnchantmentSpecific,
                enchantmentType = enchantmentType,
            };
        }
    }
}
