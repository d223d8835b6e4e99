/// <summary>
/// Two smelter states; Ready, being zero, is the default value.
/// </summary>
public enum SmelterState
{
    Ready,
    Smelting
}
