/// <summary>
/// Single-member enum, so Menu is also its default value.
/// </summary>
public enum UIType
{
    Menu
}
