/// <summary>
/// Exposes a string Id.
/// </summary>
public interface IHasIdentifier
{
    string Id { get; }
}
