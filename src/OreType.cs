// Member names are RawMaterialType names: ResourceBox parses one into the other by name.
public enum OreType
{
    IronOre,
    CopperOre
}
