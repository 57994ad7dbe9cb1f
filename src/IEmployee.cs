/// <summary>
/// A staff member, seen through the human behind it.
/// </summary>
public interface IEmployee
{
    IHuman Human { get; }
}
