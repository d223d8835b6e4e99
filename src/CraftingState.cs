/// <summary>
/// Three crafting stages; Ready, being zero, is the default value.
/// </summary>
public enum CraftingState
{
    Ready,
    Crafting,
    Finished
}
