/// <summary>
/// Raw materials; None is zero, and the rest share names with OreType and HideType.
/// </summary>
public enum RawMaterialType
{
    None,
    IronOre,
    CopperOre,
    RawDeerLeather
}
