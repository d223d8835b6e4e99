// One bit per ComponentType, in its order; Order converts between the two by member name.
[System.Flags]
public enum ValidComponents
{
    Nothing = 0,
    Handle = 1 << 0,
    Extension = 1 << 1,
    HandGuard = 1 << 2,
    Sword = 1 << 3,
    Dagger = 1 << 4,
    Axe = 1 << 5,
    Hammer = 1 << 6,
    MaceHead = 1 << 7,
    Everything = Handle | Extension | HandGuard | Sword | Dagger | Axe | Hammer | MaceHead
}
