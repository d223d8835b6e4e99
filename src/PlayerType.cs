/// <summary>
/// Single-member enum, so Player is also its default value.
/// </summary>
public enum PlayerType
{
    Player
}
