// One bit per RefinedMaterialType, in its order; Order converts between the two by member name.
[System.Flags]
public enum ValidMaterials
{
    Nothing = 0,
    None = 1 << 0,
    Iron = 1 << 1,
    DeerLeather = 1 << 2,
    Scrap = 1 << 3,
    Everything = None | Iron | DeerLeather | Scrap
}
