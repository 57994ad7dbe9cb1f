/// <summary>
/// The column a sort button orders a list by; its name is shown as the active filter.
/// </summary>
public enum FilterType
{
    Name,
    Building,
    Strength,
    Intelligence,
    Speed,
    Charisma
}
