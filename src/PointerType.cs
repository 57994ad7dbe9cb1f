/// <summary>
/// Pointer kinds: an arrow, three finger variants, and a crew-find arrow.
/// </summary>
public enum PointerType
{
    Arrow,
    Finger,
    DoubleTapFinger,
    SwipeFinger,
    CrewFindArrow
}
