/// <summary>
/// Two order kinds; Custom, being zero, is the default value.
/// </summary>
public enum OrderType
{
    Custom,
    Generic
}
