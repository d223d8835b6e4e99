/// <summary>
/// Enchantment kinds; None is zero, and ValidEnchantments has a same-named flag for each.
/// </summary>
public enum EnchantmentType
{
    None,
    Fire,
    Ice
}
