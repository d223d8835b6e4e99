// One bit per EnchantmentType, in its order; Order converts between the two by member name.
[System.Flags]
public enum ValidEnchantments
{
    Nothing = 0,
    None = 1 << 0,
    Fire = 1 << 1,
    Ice = 1 << 2,
    Everything = None | Fire | Ice
}
