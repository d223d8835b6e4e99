/// <summary>
/// Refined materials; None is zero, and ValidMaterials has a same-named flag for each.
/// </summary>
public enum RefinedMaterialType
{
    None,
    Iron,
    DeerLeather,
    Scrap
}
