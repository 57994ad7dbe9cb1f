/// <summary>
/// Elapsed game time as days, weeks and months, plus real seconds.
/// </summary>
public interface IGameTime
{
    IReadOnlyProperty<int> Days { get; }

    IReadOnlyProperty<int> Weeks { get; }

    IReadOnlyProperty<int> Months { get; }

    IReadOnlyProperty<int> RealSeconds { get; }
}
