/// <summary>
/// Eight component kinds, each matched by a same-named flag in ValidComponents.
/// </summary>
public enum ComponentType
{
    Handle,
    Extension,
    HandGuard,
    Sword,
    Dagger,
    Axe,
    Hammer,
    MaceHead
}
